namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>Pedido de mais uma unidade de um item já lançado no pedido.</summary>
    public class AddOnMoreViewModel
    {
        public int CodigoPedido { get; set; }

        public int CodigoItem { get; set; }
    }
}
