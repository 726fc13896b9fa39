/*
 * Describes an available table, known only by its int number.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class MesasDisponiveis
    {
        public int Numero { get; set; }
    }
}
