/*
 * Declares one operation that acts on a kitchen code, driven by an action string and the acting
 * collaborator's code.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IMonitorPreparoService
    {
        IExecutionResponse LimparPorCozinha(int codCozinha, string acao, int codColaborador);
    }
}
