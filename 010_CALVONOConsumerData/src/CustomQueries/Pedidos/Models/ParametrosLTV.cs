/*
 * Two decimal averages: a number of years and orders per year.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class ParametrosLTV
    {
        public decimal MediaAnos { get; set; }
        public decimal MediaPedidosAno { get; set; }
    }
}
