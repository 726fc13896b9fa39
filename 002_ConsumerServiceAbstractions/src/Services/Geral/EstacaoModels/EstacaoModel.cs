namespace Consumer.ServiceAbstractions.Services.Geral.EstacaoModels
{
    public class EstacaoModel
    {

    }
}
