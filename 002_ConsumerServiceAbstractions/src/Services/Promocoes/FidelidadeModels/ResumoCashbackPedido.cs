/*
 * Cashback of an order: the current balance and the amount used in it.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels
{
    public class ResumoCashbackPedido
    {
        public decimal SaldoAtual { get; set; }
        public decimal UsadoNoPedido { get; set; }
    }
}
