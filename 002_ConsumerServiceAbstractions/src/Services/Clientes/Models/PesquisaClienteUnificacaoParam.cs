/*
 * Single-string search filter, NivelConfianca, which is null unless assigned.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Clientes.Models
{
    public class PesquisaClienteUnificacaoParam
    {
        public String NivelConfianca { get; set; }
    }
}
