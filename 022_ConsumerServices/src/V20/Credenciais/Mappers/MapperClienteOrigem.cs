/*
 * Converts a CLIENTEORIGEM entity into a ClienteOrigemModel through the generic MapObject
 * extension, so callers can write entity.Map().
 */
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Credenciais.ClienteOrigemModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Credenciais.Mappers
{
    public static class MapperClienteOrigem
    {
        public static ClienteOrigemModel Map(this CLIENTEORIGEM source)
        {
            return source.MapObject<ClienteOrigemModel>();
        }
    }
}
