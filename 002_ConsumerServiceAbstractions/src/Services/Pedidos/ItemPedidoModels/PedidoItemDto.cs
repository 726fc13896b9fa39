/*
 * Stored order item that extends ItemBase. It holds product and order links, cost, other and
 * discount amounts, and a required details text. It also holds print and table-join flags,
 * lifecycle times, the collaborators responsible, production and delivery minutes, and two record
 * version numbers.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CALVONO.Common.Extensions;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    [Serializable]
    public class PedidoItemDto : ItemBase
    {
        [Key]
        public int Codigo { get; set; }

        public bool Ativo { get; set; }

        public int? CodigoPedido { get; set; }
        public int? CodigoProduto { get; set; }

        public decimal PrecoCusto { get; set; }

        public decimal? ValorOutro { get; set; }

        public decimal? ValorDesconto { get; set; }

        /// <summary>
        /// Required and capped at 255, so validation rejects a null or empty value or any longer
        /// text.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string Detalhes { get; set; }

        public bool ImpressaoSolicitada { get; set; }

        public bool JuncaoMesaSolicitada { get; set; }

        public bool FichaConsumoImpressa { get; set; }

        public int? CodigoColaborador { get; set; }

        public DateTime? CadastradoEm { get; set; }

        public DateTime? ExcluidoEm { get; set; }

        public DateTime? ProduzidoEm { get; set; }

        public DateTime? EntregueEm { get; set; }

        public int? CodigoPagamento { get; set; }

        public int? CodigoProdutodetalhe { get; set; }

        public int? CodigoPai { get; set; }

        public int? CodigoItemPedidoTipo { get; set; }

        public int? TempoEntregaMinutos { get; set; }

        public int? TempoProducaoMinutos { get; set; }

        public int? CodigoColaboradorProduzido { get; set; }

        public int? CodigoColaboradorEntregue { get; set; }

        /// <summary>
        /// Both version numbers are short, so each ranges up to 32767.
        /// </summary>
        public short VersaoRegistro { get; set; }
        public short VersaoSincronizada { get; set; }
    }
}
