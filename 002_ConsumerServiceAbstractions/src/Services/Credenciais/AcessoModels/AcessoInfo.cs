/*
 * Access data made of a user code, the logged contact's code and name, and a free-text Tipo.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.AcessoModels
{
    public class AcessoInfo
    {
        public int CodigoUsuario { get; set; }
        public int CodigoContatoLogado { get; set; }
        public string NomeContatoLogado { get; set; }
        public string Tipo { get; set; }
    }
}
