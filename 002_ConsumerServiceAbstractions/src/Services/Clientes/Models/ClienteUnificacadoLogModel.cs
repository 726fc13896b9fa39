/*
 * Log row that pairs a CodigoContatoPrincipal with a CodigoContatoSecundario. It also holds the
 * CriadoEm time, a name, a note, and both user names as text rather than as codes.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Clientes.Models
{
    public class ClienteUnificacadoLogModel
    {
        public DateTime CriadoEm { get; set; }
        public Int32 CodigoContatoPrincipal { get; set; }
        public Int32 CodigoContatoSecundario { get; set; }
        public String Nome { get; set; }
        public String Observacao { get; set; }
        public String UsuarioLogado { get; set; }
        public String UsuarioAutorizou { get; set; }
    }
}
