namespace Consumer.ServiceAbstractions.Services.Geral.NotificacaoModels
{
    public class NovaNotificacaoInfo
    {
        public string Tag { get; set; }
    }
}
