/*
 * Per-campaign counters Total, Enviar and Enviado, all plain ints that default to zero.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class ResumoCampanha
    {
        public int CodigoCampanha { get; set; }
        public int Total { get; set; }
        public int Enviar { get; set; }
        public int Enviado { get; set; }
    }
}
