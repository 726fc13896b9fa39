/*
 * Sale item for catalogue sync, built around one product detail: its GUIDs, product and detail
 * codes, texts, type, category, unit, prices, sales channel flags and an optional size GUID.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ItemSyncInfo
    {
        public Guid Guid { get; set; }
        public Guid ProductGuid { get; set; }
        public int ProdutoCodigo { get; set; }
        public int ProdutoDetalheCodigo { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Plain int here, while other models use the ProdutoTipos enum for the type.
        /// </summary>
        public int TipoProduto { get; set; }
        public Guid CategoriaGuid { get; set; }
        public string UnidadeMedida { get; set; }
        /// <summary>
        /// PrecoMinimo is non-nullable, unlike the cost and sale prices and the channel flags
        /// below.
        /// </summary>
        public decimal PrecoMinimo { get; set; }
        public decimal? PrecoCusto { get; set; }
        public decimal? PrecoVenda { get; set; }
        public bool? VendeLocal { get; set; }
        public bool? VendeOnline { get; set; }
        public Guid? TamanhoGuid { get; set; }

        /// <summary>Shallow copy, so each item can take its own values from a shared base.</summary>
        public ItemSyncInfo Clone() => (ItemSyncInfo)MemberwiseClone();
    }
}
