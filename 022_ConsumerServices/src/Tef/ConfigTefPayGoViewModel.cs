/*
 * Holds the server-side TEF settings: environment, adquirente, the two passwords, server address
 * and port, loja and admin user. Each property carries a Description attribute whose text can be
 * read through reflection as its display label.
 */
using System.ComponentModel;
using Consumer.TefAbstractions;

namespace Consumer.Services.Tef
{
    public class ConfigTefPayGoViewModel
    {
        [Description("Tipo de Ambiente")]
        public TiposAmbienteTef? Ambiente { get; set; }

        [Description("Adquirente (ou Provedor)")]
        public string Adquirente { get; set; }

        [Description("Senha Técnica")]
        public string SenhaTecnica { get; set; }

        [Description("Senha do Lojista")]
        public string SenhaLojista { get; set; }

        [Description("Endereço (URL) do Servidor")]
        public string Endereco { get; set; }

        /// <summary>
        /// A plain int, so a port that was never set reads as 0.
        /// </summary>
        [Description("Porta do Servidor")]
        public int Porta { get; set; }

        [Description("Loja")]
        public string Loja { get; set; }

        [Description("Usuário ADM")]
        public string UsuarioAdm { get; set; }
    }
}
