using System;
using System.Collections.Generic;

namespace MeldaNia.Dto
{
    /// <summary>
    /// An item of a MeldaNia order. Complements point to their item by CodigoPai and may come
    /// nested in MdItensFilhosDto.
    /// </summary>
    public class MdPedidoItemDto
    {
        public long Codigo { get; set; }
        public long? CodigoPai { get; set; }
        public long? CodigoCardapioItem { get; set; }
        public string CodigoGuidCardapioItem { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
        public int? CodigoTipoProduto { get; set; }
        public string NomeProduto { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorCustoUnitario { get; set; }
        public decimal ValorUnitario { get; set; }
        public string Observacoes { get; set; }
        public DateTime? DataInsert { get; set; }
        public List<MdPedidoItemDto> MdItensFilhosDto { get; set; }
    }
}
