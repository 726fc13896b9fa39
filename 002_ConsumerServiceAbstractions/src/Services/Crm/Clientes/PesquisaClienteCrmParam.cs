
/*
 * Filter holding one CodigoSegmento, a non-nullable short that defaults to 0.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Clientes
{
    public class PesquisaClienteCrmParam
    {
        public short CodigoSegmento { get; set; }
    }
}
