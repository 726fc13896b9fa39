/*
 * Plain data holder grouping a year, a series, starting and ending note numbers, and justification
 * text.
 */
namespace CYSAREX.Componente.Fiscal
{
    public class ParametrosInutilizacaoNFCe
    {
        public int Ano { get; set; }
        public int Serie { get; set; }
        public int NotaInicial { get; set; }
        public int NotaFinal { get; set; }
        public string Justificativa { get; set; }
    }
}
