/*
 * One option that can fill a combo slot: the product detail, its quantity and price inside the
 * combo, a GUID code and an Excluido flag.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ComboItemOpcaoDto
    {
        public int Codigo { get; set; }
        /// <summary>
        /// Nullable, so an option may carry no CodigoComboItem.
        /// </summary>
        public int? CodigoComboItem { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeProdutoDetalheExtendido { get; set; }
        public decimal Quantidade { get; set; }
        public decimal PrecoNoCombo { get; set; }
        public string CodigoGuid { get; set; }
        public bool Excluido { get; set; }
    }
}
