namespace Consumer.Services.V20.Pedidos.Mappers
{
    /// <summary>
    /// The fields of an integrated order that reach its integration info: the platform order id
    /// and display id, and whether it is cancelled and can be delivered.
    /// </summary>
    public class PedidoIntegracaoModel
    {
        public int OrderId { get; set; }
        public string DisplayId { get; set; }
        public bool Cancelado { get; set; }
        public bool PermiteEntrega { get; set; }
    }
}
