/*
 * Builds two models from an NFCE entity, one for consolidation and one for XML validation. Each
 * method takes the MapObject result and then sets chosen fields itself, so those assignments
 * replace whatever MapObject put there.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperNFCe
    {
        public static NFInfoConsolidacao MapInfoConsolidacao(this NFCE source)
        {
            var retorno = source.MapObject<NFInfoConsolidacao>();
            // The issue time is copied by hand because DATAHORAEMISSAO and EmitidaEm have
            // different names.
            retorno.EmitidaEm = source.DATAHORAEMISSAO;
            return retorno;
        }

        /// <summary>
        /// An NFC-e as checked by the XML export validation: model 65, its situation and issue time.
        /// </summary>
        public static NFInfoValidacaoXml MapInfoValidacaoXml(this NFCE source)
        {
            var retorno = source.MapObject<NFInfoValidacaoXml>();
            retorno.ModeloDocumentoFiscal = (short)CALVONO.Common.Fiscal.ModelosDocFiscal.NFCe;
            // A null SITUACAONFCE becomes 0, so SituacaoNF always holds a number.
            retorno.SituacaoNF = source.SITUACAONFCE ?? 0;
            retorno.EmitidaEm = source.DATAHORAEMISSAO;
            return retorno;
        }
    }
}
