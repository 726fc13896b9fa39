/*
 * Converts between CAIXAOPERACAO and CaixaOperacaoDto as extension methods; reading an entity also
 * copies CODIGOCATEGORIACONTAS and CODIGOFORNECEDOR from its linked CONTASPAGAR record.
 */
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public static class MapperCaixaOperacao
    {
        public static CaixaOperacaoDto Map(this CAIXAOPERACAO source)
        {
            var dto = source.MapObject<CaixaOperacaoDto>();
            // Without a CONTASPAGAR, both codes end up null.
            dto.CodigoCategoriaContas = source.CONTASPAGAR?.CODIGOCATEGORIACONTAS;
            dto.CodigoFornecedor = source.CONTASPAGAR?.CODIGOFORNECEDOR;
            return dto;
        }


        public static void Map(this CaixaOperacaoDto source, CAIXAOPERACAO dest)
        {
            source.CopyPropertiesTo(dest);
        }

    }
}
