/*
 * Converts between the CAIXA entity and CaixaDto in both directions as extension methods; reading
 * an entity also pulls the contact name through its USUARIOS navigation.
 */
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public static class MapperCaixa
    {
        public static CaixaDto Map(this CAIXA source)
        {
            var dto = source.MapObject<CaixaDto>();
            // If USUARIOS or CONTATOS is null, NomeUsuario becomes null instead of throwing.
            dto.NomeUsuario = source.USUARIOS?.CONTATOS?.NOME;
            return dto;
        }


        public static void Map(this CaixaDto source, CAIXA dest)
        {
            source.CopyPropertiesTo(dest);
        }

    }
}
