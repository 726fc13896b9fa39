using System;
using System.ComponentModel.DataAnnotations;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// One selectable option inside a MerchantItemGroup. ItemChild holds the item the option stands
    /// for.
    /// </summary>
    public class MerchantItemOptionGroup
    {
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public MerchantItemOptionGroup()
        {
        }

        public string Id { get; set; }
        public string ItemGroupId { get; set; }
        public string MerchantId { get; set; }
        public string ItemId { get; set; }
        public decimal? Quantity { get; set; }
        public decimal Price { get; set; }
        public int? OptionExternalId { get; set; }
        /// <summary>
        /// Both answer texts are limited to 40 characters by the data annotation.
        /// </summary>
        [StringLength(40)]
        public string AnswerForCustomer { get; set; }
        [StringLength(40)]
        public string AnswerForMerchant { get; set; }
        public decimal MinQty { get; set; } //Qtd mínima que o cliente pode escolher
        public decimal MaxQty { get; set; } //Qtd máxima que o cliente pode escolher
        /// <summary>
        /// For example, a value of 2 with a customer choice of 3 sends 6 to the point of sale.
        /// </summary>
        public decimal MultipleOf { get; set; } //Qtd múltipla da escolhida pelo cliente para enviar para o PDV
        public decimal? PromoPrice { get; set; } //Preço da composição em promoção
        public string Description { get; set; }
        public int SortIndex { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public MerchantItem ItemChild { get; set; } //objeto filho
    }
}
