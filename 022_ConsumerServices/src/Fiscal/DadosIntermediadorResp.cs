/*
 * Holds an intermediary record plus an Existe flag that is set separately.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;

namespace Consumer.Services.Fiscal
{
    public class DadosIntermediadorResp
    {
        public bool Existe { get; set; }
        public NFeInfoIntermediador Intermediador { get; set; }
    }
}
