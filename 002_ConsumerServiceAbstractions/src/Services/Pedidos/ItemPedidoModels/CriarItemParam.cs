/*
 * Data to create an item: product detail code, name, quantity, optional type and origin, and value
 * inputs. Unlike CopiarItemParam and NovoItemParam, Valor has no initializer and starts null.
 */
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class CriarItemParam
    {
        public int? CodigoColaborador { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string Nome { get; set; }
        public PedidoOrigens? Origem { get; set; }
        public decimal Quantidade { get; set; }
        public PedidoItemTipos? Tipo { get; set; }
        public ValorEstruturaParam Valor { get; set; }
        public decimal? ValorItem { get; set; }
        public decimal? ValorUnitario { get; set; }
    }
}
