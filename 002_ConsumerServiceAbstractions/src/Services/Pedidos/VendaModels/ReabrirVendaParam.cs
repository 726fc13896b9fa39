namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ReabrirVendaParam
    {
        public int? CodigoUsuario { get; set; }
        public bool GerarExcecao { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string NomeEstacao { get; set; }
        public TiposOperacao TipoOperacao { get; set; }
    }
}
