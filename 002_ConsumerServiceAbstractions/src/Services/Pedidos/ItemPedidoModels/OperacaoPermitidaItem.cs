/*
 * Five permission flags for an item, false by default as plain bools; NegarTodos sets all five
 * back to false, revoking any granted earlier.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class OperacaoPermitidaItem
    {
        public bool PermiteAlterarQuantidadeValor { get; set; }
        public bool PermiteAumentar { get; set; }
        public bool PermiteDiminuir { get; set; }
        public bool PermiteDuplicar { get; set; }
        public bool PermiteEditar { get; set; }

        /// <summary>
        /// Denies every operation on the item.
        /// </summary>
        public void NegarTodos()
        {
            // Any flag added to the class must be cleared here too, or NegarTodos would leave it
            // granted.
            PermiteAlterarQuantidadeValor = false;
            PermiteAumentar = false;
            PermiteDiminuir = false;
            PermiteDuplicar = false;
            PermiteEditar = false;
        }
    }
}
