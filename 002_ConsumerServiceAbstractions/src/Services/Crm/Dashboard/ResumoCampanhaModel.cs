/*
 * Dashboard totals, with the counts as ints and ValorFaturamento as a decimal, all zero until set.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Dashboard
{
    public class ResumoCampanhaModel
    {
        public int CampanhasAtivas { get; set; }
        public int NumeroSegmentos { get; set; }
        public int ClientesImpactados { get; set; }
        public int NumeroPedidos { get; set; }
        public decimal ValorFaturamento { get; set; }
    }
}
