namespace Consumer.ServiceAbstractions.Services.Geral.LogModels
{
    public class LogDto
    {

    }
}
