/*
 * Looks up an address by CEP; unlike the other lookup, this result is nullable.
 */
using ComandaApp.Domain.Entities.External;

namespace ComandaApp.Domain.Services.ExternalServices;

public interface IViaCepService
{
    Task<AddressViaCep?> GetAddressByCepAsync(string cep);
}
