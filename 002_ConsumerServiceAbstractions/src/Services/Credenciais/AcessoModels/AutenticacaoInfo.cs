/*
 * Authentication result made of a success flag, a message, and an AcessoInfo that is null until
 * assigned.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.AcessoModels
{
    public class AutenticacaoInfo
    {
        public bool Autenticado { get; set; }
        public string Mensagem { get; set; }
        public AcessoInfo Acesso { get; set; }
    }
}
