/*
 * Price lookups: SelecionarPreco takes an item and an optional parent product detail code, cost
 * price may come back null, and CalcularPrecoVendaPromo turns an active promotion and base price
 * into a non-nullable decimal.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos.CalculoPrecoModels;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    public interface ICalculoPrecoService
    {
        SingleResponse<PrecosItemModel> SelecionarPreco(ItemModel item, int? codProdutoDetalhePai);

        SingleResponse<decimal?> SelecionarPrecoCusto(int codProdutoDetalhe);

        SingleResponse<decimal> CalcularPrecoVendaPromo(PromocaoAtiva promo, decimal precoBase);
    }
}
