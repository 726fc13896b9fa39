/*
 * Input for removing a sale item: the admin user code, a free-text reason and two message flags.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class VendaExclusaoItemParam
    {
        public int CodigoUsuarioAdmin { get; set; }
        public bool InserirMensagem { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string Motivo { get; set; }
    }
}
