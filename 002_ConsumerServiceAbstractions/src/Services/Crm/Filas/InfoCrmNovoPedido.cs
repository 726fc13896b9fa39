/*
 * Payload that carries only the CodigoPedido integer.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Filas
{
    public class InfoCrmNovoPedido
    {
        public int CodigoPedido { get; set; }
    }
}
