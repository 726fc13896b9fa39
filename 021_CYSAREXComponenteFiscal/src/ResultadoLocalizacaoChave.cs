/*
 * Result of locating a note key; it starts as Inconclusiva with empty Chave and Motivo, so no
 * field is null until it is set.
 */
namespace CYSAREX.Componente.Fiscal
{
    public class ResultadoLocalizacaoChave
    {
        public SituacoesLocalizacaoChave Situacao { get; set; } = SituacoesLocalizacaoChave.Inconclusiva;

        public string Chave { get; set; } = "";

        public string Motivo { get; set; } = "";
    }
}
