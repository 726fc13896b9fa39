/*
 * Adds ReativarFalhas to the hub, logging and disposal contracts; INFXmlService declares the same
 * method.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    public interface IFiscalHubService : IHubService, ILoggable, System.IDisposable
    {
        IExecutionResponse ReativarFalhas();
    }
}
