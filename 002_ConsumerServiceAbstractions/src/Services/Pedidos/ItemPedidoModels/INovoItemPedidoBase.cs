/*
 * Fields for a new order item: CodigoProdutoDetalhe must be at least 1 under its Range, so 0 fails
 * validation, and NomeProduto is limited to 50 characters.
 */
using System.ComponentModel.DataAnnotations;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface INovoItemPedidoBase
    {
        PedidoItemTipos TipoItem { get; set; }

        [Range(1, int.MaxValue)]
        int CodigoProdutoDetalhe { get; set; }

        #region Nomes
        [StringLength(50)]
        string NomeProduto { get; set; }
        #endregion

        #region Preços
        decimal PrecoVendaProduto { get; set; }

        /// <summary>
        /// Unlike IItemQuantidade, this quantity carries no Range attribute.
        /// </summary>
        decimal Quantidade { get; set; }

        decimal? ValorUnitario { get; set; }
        #endregion

        #region Colaborador
        //Não é obrigatório, é preenchido de acordo com parâmetro do sistema
        int? CodigoColaborador { get; set; }
        #endregion
    }
}
