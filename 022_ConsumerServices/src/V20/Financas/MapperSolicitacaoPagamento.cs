/*
 * Converts SOLICITACAOPAGAMENTO to SolicitacaoPagamentoDto and back using only the generic
 * helpers, with no fields set by hand.
 */
using Consumer.ServiceAbstractions.Services.Financas.SolicitacaoPagamentoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public static class MapperSolicitacaoPagamento
    {
        public static SolicitacaoPagamentoDto Map(this SOLICITACAOPAGAMENTO source)
        {
            return source.MapObject<SolicitacaoPagamentoDto>();
        }


        public static void Map(this SolicitacaoPagamentoDto source, SOLICITACAOPAGAMENTO dest)
        {
            // The caller supplies the entity to update, and nothing is returned.
            source.CopyPropertiesTo(dest);
        }
    }
}
