/*
 * Send record whose EnviadoEm is non-nullable, unlike CampanhaEnvioModel's, so an unset value
 * reads as DateTime.MinValue.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Services;
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaEnvioDto
    {
        public int Codigo { get; set; }
        public int CodigoCampanha { get; set; }
        public int CodigoCliente { get; set; }
        public DateTime EnviadoEm { get; set; }
    }
}
