namespace Consumer.ServiceAbstractions.Services.Resumos
{
    public interface IResumoCupomService
    {
    }
}
