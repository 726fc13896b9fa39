/*
 * Holds a discount and a service fee, each as a PercentualValor; both are null unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class AtualizacaoTaxaDescontoParam
    {
        public PercentualValor Desconto { get; set; }
        public PercentualValor TaxaServico { get; set; }
    }
}
