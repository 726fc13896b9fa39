/*
 * Looks up an address by Brazilian CEP code; the result is not nullable.
 */
using ComandaApp.Domain.Entities.External;

namespace ComandaApp.Domain.Services.ExternalServices;

public interface IRepublicaVirtualService
{
    Task<AddressVirtualRepublic> GetAddressByCepAsync(string cep);
}
