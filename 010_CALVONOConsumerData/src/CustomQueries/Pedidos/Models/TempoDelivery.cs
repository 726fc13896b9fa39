/*
 * Delivery time average, minimum and maximum as whole numbers.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class TempoDelivery
    {
        public int TempoMedio { get; set; }
        public int MenorTempo { get; set; }
        public int MaiorTempo { get; set; }
    }
}
