namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    /// <summary>
    /// Pagamentos do pedido na tela de detalhe (PedidoDetailsViewModel.Pagamentos). No code reads
    /// a member of it, so it carries none.
    /// </summary>
    public class PagamentosViewModel
    {
    }
}
