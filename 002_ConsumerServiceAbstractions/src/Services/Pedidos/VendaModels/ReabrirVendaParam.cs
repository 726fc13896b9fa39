/*
 * Holds reopening options, adding an exception flag and a notification flag to the fields of
 * OrigemBaseParam.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ReabrirVendaParam : Consumer.ServiceAbstractions.Services.All.OrigemBaseParam
    {
        public bool GerarExcecao { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
    }
}
