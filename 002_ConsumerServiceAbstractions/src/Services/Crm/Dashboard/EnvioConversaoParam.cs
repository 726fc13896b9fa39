/*
 * Query with an InicioEm start and a byte DiasValidade that defaults to 7 and can reach at most
 * 255.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Dashboard
{
    public class EnvioConversaoParam
    {
        public byte DiasValidade { get; set; } = 7;
        public DateTime InicioEm { get; set; }
    }
}
