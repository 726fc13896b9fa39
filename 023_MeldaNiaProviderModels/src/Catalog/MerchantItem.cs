using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// A catalog item as sent to and returned by the catalog service. Its groups, options and child
    /// items can nest.
    /// </summary>
    public class MerchantItem
    {
        public MerchantItem()
        {
            // ItemGroups starts as an empty list, so a new item can be published with no groups
            // without a null check.
            this.ItemGroups = new List<MerchantItemGroup>();
        }

        public string Id { get; set; } //GUID gerada no sistema externo, mantida em sincronia entre os dois sistemas por este campo
        public string MerchantId { get; set; } //Código de identificação do estabelecimento dentro do sistema.
        public int ProductDetailsExternalId { get; set; } //Mantido para retrocompatibilidade com o sistema legado
        public int ProductExternalId { get; set; } //Mantido para retrocompatibilidade com o sistema legado
        public string ProductId { get; set; } //Mantido para retrocompatibilidade com o sistema legado
        public string Name { get; set; } //Nome do item
        public string Description { get; set; } //Descrição
        public string CategoryId { get; set; } //Vem do IdExterno de Category.
        public int ItemTypeId { get; set; } //Link para o Id do Tipo de Item.
        public string SizeId { get; set; } //Vem do IdExterno de TYPE
        public decimal CostPrice { get; set; } //Preço de desconto.
        public decimal SalePrice { get; set; } //Preço do produto.
        public decimal MinPrice { get; set; } //Preço mínimo = preço de desconto que a loja colocou. Preço promocional.
        [StringLength(3)]
        public string MeasureUnit { get; set; } //Sigla da unidade de medida. Ex: Un, g, ml ...
        public bool InternalOnly { get; set; }
        public int SortIndex { get; set; } //Posição (Índice) de exibição do item na lista.
        public bool HasPhoto { get; set; } //Define se o produto tem ou não imagem.
        public string SmallImageUrl { get; set; } //Mantido na interface retrocompatível do Catalog para não quebrar clientes: deve ser migrado para MerchantItemImage no serviço ou sistema que consumirá esse serviço.
        public bool SellOnline { get; set; } //Indica se o produto está ou não habilitado para venda Online.
        public bool SellLocal { get; set; } //Indica se o produto está ou não habilitado para venda em Totem ou Local.
        /// <summary>
        /// This must match the complements actually attached, so update it whenever groups or
        /// options are added or removed.
        /// </summary>
        public int ComplementsQty { get; set; } //Indica se o produto tem ou não Composição (complementos). Deverá sempre ser atualizado ao inserir atualizar ou remover adicionais de um produto.
        public int QuestionsQty { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; } //NULL indica que ele nunca foi alterado.
        public DateTime? DeletedAt { get; set; } //NULL indica que ele não foi removido.
        public DateTime? PausedAt { get; set; } //NULL indica que ele não está pausado.

        /// <summary>
        /// Category, Size and ItemType are loaded objects. CategoryId, SizeId and ItemTypeId are
        /// the keys that link to them.
        /// </summary>
        public MerchantCategory Category { get; set; }
        public IList<MerchantItemGroup> ItemGroups { get; set; }
        public MerchantItemType ItemType { get; set; }
        public MerchantSize Size { get; set; }
    }
}
