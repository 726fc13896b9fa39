/*
 * Options for validating an order edit: the operation origin plus two toggles, for delivery and
 * for in-closing checks.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class ValidacaoEdicaoParam
    {
        public OrigemOperacao Origem { get; set; }
        public bool ValidarDelivery { get; set; }
        public bool ValidarPedidoEmFechamento { get; set; }
    }
}
