using System;

namespace Consumer.Services.V20.Pedidos
{
    // Guarda de alteracao de valores e recalculo pos-fechamento do pedido:
    //   - pedido finalizado (data de fechamento preenchida) nao e alteravel;
    //   - pedido com nota emitida nao e alteravel;
    //   - recalculo num pedido ja finalizado e ignorado.
    public static class RegraValoresPedido
    {
        // Retorna null quando a alteracao de valores e permitida; caso contrario,
        // a mensagem de erro que o chamador deve propagar.
        public static string ValidarAlteracao(int codPedido, DateTime? dataFechamento, bool notaEmitida)
        {
            // The closed check comes first, so a closed order that also has an invoice gets the
            // closed message.
            if (dataFechamento.HasValue)
            {
                return string.Format(
                    Consumer.Resources.Services.PedidoServiceRes.ValoresPedidoFinalizadoNaoAlteraveis,
                    codPedido);
            }

            if (notaEmitida)
            {
                return string.Format(
                    Consumer.Resources.Services.PedidoServiceRes.ValoresPedidoNotaEmitidaNaoAlteraveis,
                    codPedido);
            }

            return null;
        }

        /// <summary>
        /// Uses the same condition as the first check in ValidarAlteracao, so any order refused as
        /// closed is also skipped for recalculation.
        /// </summary>
        public static bool IgnorarRecalculo(DateTime? dataFechamento)
        {
            return dataFechamento.HasValue;
        }
    }
}
