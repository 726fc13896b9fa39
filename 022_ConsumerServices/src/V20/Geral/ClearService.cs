using System;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Clears the operational data of the database through the clear command repository.
    /// </summary>
    public class ClearService : ServiceUnit, IClearService
    {
        public IExecutionResponse LimparBase()
        {
            try
            {
                Options.CmdUnit.ClearCmd.Clear();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
