namespace Consumer.ServiceAbstractions.Services.Geral.CozinhaModels
{
    public class CozinhaInfo
    {

    }
}
