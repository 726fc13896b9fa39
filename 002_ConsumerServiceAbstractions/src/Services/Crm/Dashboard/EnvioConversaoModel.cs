/*
 * One point per Data, pairing NumeroEnvios with NumeroPedidos.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Dashboard
{
    public class EnvioConversaoModel
    {
        public DateTime Data { get; set; }
        public int NumeroEnvios { get; set; }
        public int NumeroPedidos { get; set; }
    }
}
