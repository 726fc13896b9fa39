/*
 * Contract for looking up an address by CEP; the result may be null.
 */
using ComandaApp.Domain.Entities.External;

namespace ComandaApp.Domain.ExternalServices;
public interface IRepublicaVirtualService
{
    Task<AddressVirtualRepublic?> GetAddressByCepAsync(string cep);
}
