/*
 * Prices of an item: cost and sale price, plus a nullable promotional price and a nullable
 * promotion code.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.CalculoPrecoModels
{
    public class PrecosItemModel
    {
        public int? CodigoPromocao { get; set; }
        public decimal PrecoCusto { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal? PrecoVendaPromocional { get; set; }
    }
}
