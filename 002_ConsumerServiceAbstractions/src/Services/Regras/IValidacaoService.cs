/*
 * Interface with no members.
 */
namespace Consumer.ServiceAbstractions.Services.Regras
{
    public interface IValidacaoService
    {
    }
}
