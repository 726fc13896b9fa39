namespace Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels
{
    public class NotificacaoInfo
    {

    }
}
