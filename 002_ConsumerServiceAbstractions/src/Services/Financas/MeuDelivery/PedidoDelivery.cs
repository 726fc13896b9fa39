/*
 * Holds one delivery order's code, nullable total and total discount, provider text and a
 * cancelled flag.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class PedidoDelivery
    {
        public int Codigo { get; set; }
        public decimal? ValorTotal { get; set; }
        public string Provider { get; set; }
        public decimal? TotalDesconto { get; set; }
        public bool Cancelado { get; set; }
    }

}
