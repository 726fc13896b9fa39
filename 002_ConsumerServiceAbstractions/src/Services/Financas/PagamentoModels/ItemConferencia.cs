/*
 * Holds an item row with optional payment, item type and parent item codes, a description,
 * quantity, value, service charge base, note and a decimal sort order. Its flags mark whether it
 * is selected, whether it may be selected and whether it is fully paid.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class ItemConferencia
    {
        public int Codigo { get; set; }
        public int? CodigoPagamento { get; set; }
        public int? CodigoItemPedidoTipo { get; set; }
        public string Descricao { get; set; }
        public bool Selecionar { get; set; }
        public bool PermiteSelecionar { get; set; }
        public decimal? Quantidade { get; set; }
        public decimal Valor { get; set; }
        public decimal BaseCalculoServico { get; set; }
        public string Observacao { get; set; }
        public int? CodigoItemPedidoPai { get; set; }
        public decimal Ordem { get; set; }
        public bool TudoPago { get; set; }
    }
}
