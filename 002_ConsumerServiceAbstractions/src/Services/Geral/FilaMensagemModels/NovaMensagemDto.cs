/*
 * Input for a new queued message: its text, name and tag.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    public class NovaMensagemDto
    {
        public string Mensagem { get; set; }
        public string Nome { get; set; }
        public string Tag { get; set; }
    }
}
