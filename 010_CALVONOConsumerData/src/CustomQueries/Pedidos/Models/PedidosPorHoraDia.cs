/*
 * Order count and value for one hour of the day, with its number and label.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosPorHoraDia
    {
        public int HoraNumero { get; set; }
        public string Hora { get; set; }
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
