/*
 * Holds history listing options: a finished-only flag and how many records to select.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ListagemHistoricoParam
    {
        public bool ApenasFinalizados { get; set; }
        public int QuantidadeSelecao { get; set; }
    }
}
