/*
 * Declares per-machine online state for the delivery integration, keyed by a machine identifier
 * string; the bool? results let a query report a missing value as null.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Configuracoes
{
    public interface IConfigIntegracaoDeliveryacaoService
    {
        SingleResponse<bool?> IsOnline(string maquinaId);
        SingleResponse<bool?> IsIniciarOnline(string maquinaId);
        IExecutionResponse ToggleOnline(string maquinaId, bool online);
        IExecutionResponse ToggleIniciarOnline(string maquinaId, bool iniciar);
        IExecutionResponse DesativarOutrasMaquinas(string maquinaId);
        IExecutionResponse DesativarMonitor(string maquinaId, bool resetarIniciarOnline);
        SingleResponse<bool?> ExistemOutrasMaquinasOnline(string maquinaId);
    }
}
