/*
 * One row per send date, with counts of clients, sends and orders and a decimal total.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd
{
    public class InfoConversaoData
    {
        public DateTime DataEnvio { get; set; }
        public int NumeroClientes { get; set; }
        public int NumeroEnvios { get; set; }
        public int NumeroPedidos { get; set; }
        public decimal SomaValorTotal { get; set; }
    }
}
