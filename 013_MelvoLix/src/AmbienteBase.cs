/*
 * Abstract base that holds an environment type, an authorization string and five operation URLs
 * (Enviar, Resolver, Cancelar, Imprimir, Consultar), all settable and with no defaults.
 */
using CALVONO.Common.Fiscal;

namespace MelvoLix
{
    public abstract class AmbienteBase
    {
        public TiposAmbiente TipoAmbiente { get; set; }
        public string Autorizacao { get; set; }
        public string UrlEnviar { get; set; }
        public string UrlResolver { get; set; }
        public string UrlCancelar { get; set; }
        public string UrlImprimir { get; set; }
        public string UrlConsultar { get; set; }
    }
}
