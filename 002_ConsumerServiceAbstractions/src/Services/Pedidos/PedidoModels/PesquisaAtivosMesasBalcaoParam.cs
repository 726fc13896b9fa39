/*
 * Holds two flags that choose whether counter orders and table or tab orders are searched.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PesquisaAtivosMesasBalcaoParam
    {
        public bool Balcao { get; set; }
        public bool MesaComanda { get; set; }
    }
}
