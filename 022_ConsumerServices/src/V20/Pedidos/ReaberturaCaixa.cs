/*
 * Builds the closed-register message from a resource text. A null register or one with no closing
 * date gets the generic text.
 */
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;

namespace Consumer.Services.V20.Pedidos
{
    public static class ReaberturaCaixa
    {
        public static string MontarMensagemBloqueio(CaixaPedidoModel caixa)
        {
            if (caixa == null || !caixa.DataFechamento.HasValue)
            {
                return Resources.Services.PedidoServiceRes.ReaberturaPedidoCaixaFechadoSemIdentificacao!;
            }

            // Fills the resource's format items with the register code and the closing time as
            // dd/MM/yyyy HH:mm.
            return string.Format(
                Resources.Services.PedidoServiceRes.ReaberturaPedidoCaixaFechado!,
                caixa.Codigo,
                caixa.DataFechamento.Value.ToString("dd/MM/yyyy HH:mm"));
        }
    }
}
