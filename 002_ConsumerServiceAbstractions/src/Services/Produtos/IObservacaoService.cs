namespace Consumer.ServiceAbstractions.Services.Produtos
{
    public interface IObservacaoService
    {
    }
}
