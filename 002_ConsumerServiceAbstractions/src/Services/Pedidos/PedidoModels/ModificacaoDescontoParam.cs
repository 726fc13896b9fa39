/*
 * Describes a discount change: the chosen option and a nullable amount, which is null when not
 * given.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ModificacaoDescontoParam
    {
        public OpcoesDesconto Opcao { get; set; }
        public decimal? Valor { get; set; }
    }
}
