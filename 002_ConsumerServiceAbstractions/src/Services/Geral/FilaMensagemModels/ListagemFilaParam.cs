/*
 * Listing criteria: a message text and a tag, both plain strings.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    public class ListagemFilaParam
    {
        public string Mensagem { get; set; }
        public string Tag { get; set; }
    }
}
