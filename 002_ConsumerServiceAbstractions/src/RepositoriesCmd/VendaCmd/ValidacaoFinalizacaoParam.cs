/*
 * Options for validating a finalisation: the operation origin plus toggles for the delivery and
 * item checks.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class ValidacaoFinalizacaoParam
    {
        public OrigemOperacao Origem { get; set; }
        public bool ValidarDelivery { get; set; }
        public bool ValidarItens { get; set; }
    }
}
