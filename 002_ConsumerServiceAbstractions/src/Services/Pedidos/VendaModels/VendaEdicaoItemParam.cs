/*
 * Input for editing a sale item: an optional collaborator code, the admin user code, and flags to
 * duplicate, notify and transfer payment.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class VendaEdicaoItemParam
    {
        public int? CodigoColaborador { get; set; }
        public int CodigoUsuarioAdmin { get; set; }
        public bool Duplicar { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public bool TransferirPagamento { get; set; }
    }
}
