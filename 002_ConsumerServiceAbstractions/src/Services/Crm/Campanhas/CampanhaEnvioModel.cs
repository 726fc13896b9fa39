/*
 * Send row for display. EnviadoEm is nullable here, and NomeCliente and FoneCliente add the
 * client's name and phone.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaEnvioModel
    {
        public int Codigo { get; set; }
        public int CodigoCampanha { get; set; }
        public int CodigoCliente { get; set; }
        public DateTime? EnviadoEm { get; set; }
        public string NomeCliente { get; set; }
        public string FoneCliente { get; set; }
    }
}
