/*
 * Holds a sale's money values plus its head count. ValorItens and ValorTotal are plain decimals
 * and the rest are nullable; nothing here computes the total from its parts.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ValolesVendaModel
    {
        public int QuantidadePessoas { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorDescontoIcmsDeson { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal ValorItens { get; set; }
        public decimal? ValorIva { get; set; }
        public decimal? ValorServico { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
