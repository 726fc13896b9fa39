/*
 * Query holding a count, Quantidade, and a NaoEnviado flag.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class PesquisaClienteParam
    {
        public int Quantidade { get; set; }
        public bool NaoEnviado { get; set; }
    }
}
