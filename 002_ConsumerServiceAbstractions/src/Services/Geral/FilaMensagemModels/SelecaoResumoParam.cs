/*
 * Selection criteria: queue names, a tag and an integer cap named MaxRetiradas.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    public class SelecaoResumoParam
    {
        public string[] Filas { get; set; }
        public int MaxRetiradas { get; set; }
        public string Tag { get; set; }
    }
}
