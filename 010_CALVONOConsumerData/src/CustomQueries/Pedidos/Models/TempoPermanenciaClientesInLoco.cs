/*
 * Average, minimum and maximum on-site customer stay as whole numbers.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class TempoPermanenciaClientesInLoco
    {
        public int TempoMedio { get; set; }
        public int MenorTempo { get; set; }
        public int MaiorTempo { get; set; }
    }
}
