namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    public class MensagemFila
    {

    }
}
