/*
 * Converts the address records returned by two external lookups into one NormalizedAddress, so
 * callers can handle either source the same way. Each overload copies matching fields and fills
 * the ones its source lacks.
 */
using ComandaApp.Domain.Entities.External;

namespace ComandaApp.Application.Mapper;

public static class MappingAddressExternal
{
    public static NormalizedAddress ToNormalizedAddress(this AddressViaCep address)
    {
        return new NormalizedAddress
        {
            Cep = address.Cep,
            Logradouro = address.Logradouro,
            Complemento = address.Complemento,
            Bairro = address.Bairro,
            Localidade = address.Localidade,
            Uf = address.Uf
        };
    }

    public static NormalizedAddress ToNormalizedAddress(this AddressVirtualRepublic address)
    {
        // Cep is left null and Complemento empty. When present, the street type is joined before
        // the street with a space, for example "Rua" and "Azul" give "Rua Azul".
        return new NormalizedAddress
        {
            Cep = null,
            Logradouro = string.IsNullOrEmpty(address.Tipo_Logradouro) ? address.Logradouro : $"{address.Tipo_Logradouro} {address.Logradouro}",
            Complemento = string.Empty,
            Bairro = address.Bairro,
            Localidade = address.Cidade,
            Uf = address.Uf
        };
    }
}
