/*
 * Builds consolidation and XML-validation models from an NFE entity. Each method starts from the
 * MapObject result and then assigns chosen fields directly, so those values take precedence over
 * the mapped ones.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperNFe
    {
        public static NFInfoConsolidacao MapInfoConsolidacao(this NFE source)
        {
            var retorno = source.MapObject<NFInfoConsolidacao>();
            retorno.EmitidaEm = source.DATAHORAEMISSAO;
            return retorno;
        }

        /// <summary>
        /// An NF-e as checked by the XML export validation: model 55, its situation and issue time.
        /// </summary>
        public static NFInfoValidacaoXml MapInfoValidacaoXml(this NFE source)
        {
            var retorno = source.MapObject<NFInfoValidacaoXml>();
            // The model code is fixed by the entity type rather than read from the row.
            retorno.ModeloDocumentoFiscal = (short)CALVONO.Common.Fiscal.ModelosDocFiscal.NFe;
            // The situation comes straight from CODIGOSITUACAO, with no null fallback here.
            retorno.SituacaoNF = source.CODIGOSITUACAO;
            retorno.EmitidaEm = source.DATAHORAEMISSAO;
            return retorno;
        }
    }
}
