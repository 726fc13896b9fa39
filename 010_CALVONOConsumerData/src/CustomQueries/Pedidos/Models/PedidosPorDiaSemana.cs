/*
 * Order count and value for one weekday, with its number and name.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosPorDiaSemana
    {
        public int DiaNumero { get; set; }
        public string Dia { get; set; }
        public int Qtd { get; set; }
        public decimal Valor { get; set; }
    }
}
