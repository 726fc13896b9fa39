/*
 * Holds the model, year, series, the NotaInicial to NotaFinal number range and the justification
 * for an inutilização request.
 */
namespace CYSAREX.Componente.Fiscal
{
    public class ParametrosInutilizacaoNF
    {
        public short ModeloDocumento { get; set; }

        public int Ano { get; set; }

        public int Serie { get; set; }

        public int NotaInicial { get; set; }

        public int NotaFinal { get; set; }

        public string Justificativa { get; set; }
    }
}
