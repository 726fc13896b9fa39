/*
 * Search filter holding one date range of type Intervalo<DateTime>.
 */
using CALVONO.Common;
using System;

namespace Consumer.ServiceAbstractions.Services.Clientes.Models
{
    public class PesquisaClienteUnificacadoLogParam
    {
        public Intervalo<DateTime> Periodo { get; set; }
    }
}
