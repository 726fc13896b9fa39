/*
 * Holds a selected-fields string and the raw return text. The two-argument constructor chains to
 * the one-argument one, and the parameterless constructor leaves both null.
 */
namespace MelvoLix
{
    public class RetornoConsultaGenerico
    {
        public string CamposSelecionados { get; set; }
        public string RetornoOriginal { get; set; }

        public RetornoConsultaGenerico() { }
        public RetornoConsultaGenerico(string camposSelecionados)
        {
            this.CamposSelecionados = camposSelecionados;
        }
        public RetornoConsultaGenerico(string camposSelecionados, string retornoOriginal) : this(camposSelecionados)
        {
            this.RetornoOriginal = retornoOriginal;
        }
    }
}
