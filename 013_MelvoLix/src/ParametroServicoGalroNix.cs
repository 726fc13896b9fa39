/*
 * Settings for external fiscal services. Credencial holds only a user name and password.
 * ParametroServicoGalroNix adds environment, Cnpj, Grupo and a RetornoSefaz string, and
 * ParametroServicoNeverStop holds an environment with an address and port. The first two feed the
 * ObterAutorizacao extensions.
 */
using CALVONO.Common.Fiscal;

namespace MelvoLix
{
    public class Credencial
    {
        public string Usuario { get; set; }
        public string Senha { get; set; }
    }

    public class ParametroServicoGalroNix
    {
        public TiposAmbiente TipoAmbiente { get; set; }

        public string Cnpj { get; set; }
        public string Grupo { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string RetornoSefaz { get; set; }
    }

    public class ParametroServicoNeverStop
    {
        public TiposAmbiente TipoAmbiente { get; set; }

        public string Endereco { get; set; }
        /// <summary>
        /// Porta is a string, so no numeric range is enforced here.
        /// </summary>
        public string Porta { get; set; }

    }
}
