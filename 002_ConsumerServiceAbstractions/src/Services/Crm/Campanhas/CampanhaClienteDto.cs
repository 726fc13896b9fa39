/*
 * Links a CodigoCampanha to a CodigoCliente. The EnviadoEm and ExcluidoEm times are nullable and
 * stay null until set.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Services;
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaClienteDto
    {
        public int Codigo { get; set; }
        public int CodigoCampanha { get; set; }
        public int CodigoCliente { get; set; }
        public DateTime? EnviadoEm { get; set; }
        public DateTime? ExcluidoEm { get; set; }
    }
}
