/*
 * Same shape as CampanhaClienteDto plus NomeCliente and FoneCliente text, so one instance carries
 * both the link and the client's name and phone.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaClienteModel
    {
        public int Codigo { get; set; }
        public int CodigoCampanha { get; set; }
        public int CodigoCliente { get; set; }
        public DateTime? EnviadoEm { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        public string NomeCliente { get; set; }
        public string FoneCliente { get; set; }
    }
}
