namespace Consumer.ServiceAbstractions.Services.Geral.LogModels
{
    /// <summary>
    /// New log entry of a change to an order or to one of its items.
    /// </summary>
    public class NovoLogParam
    {
        public int CodigoPedido { get; set; }
        public int CodigoItemPedido { get; set; }
        public int CodigoUsuario { get; set; }
        public int? CodigoUsuarioAdmin { get; set; }
        public string Motivo { get; set; }
    }
}
