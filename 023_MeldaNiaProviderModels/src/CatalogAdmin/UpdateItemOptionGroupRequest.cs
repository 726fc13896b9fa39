/*
 * PATCH request that edits one option of an option group, marked idempotent and keyed by merchant
 * and option Guids.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class UpdateItemOptionGroupRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }

        // null para qualquer campo preserva o valor atual.
        public Guid? ItemId { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? Price { get; set; }
        // Resposta exibida ao cliente.
        public string AnswerForCustomer { get; set; }
        // Rótulo exibido ao lojista.
        public string AnswerForMerchant { get; set; }
        /// <summary>
        /// MinQty, MaxQty and MultipleOf are decimals, so a rule such as multiples of 0.5 can be
        /// expressed.
        /// </summary>
        public decimal? MinQty { get; set; }
        public decimal? MaxQty { get; set; }
        public decimal? MultipleOf { get; set; }
        /// <summary>
        /// PromoPrice is separate from Price, so the promotional price can change while the regular
        /// one keeps its value.
        /// </summary>
        public decimal? PromoPrice { get; set; }
        public string Description { get; set; }
        public int? SortIndex { get; set; }
        public int? OptionExternalId { get; set; }

        /// <summary>
        /// The constructor sets only the keys and transport settings; every optional field starts
        /// null until assigned.
        /// </summary>
        public UpdateItemOptionGroupRequest(string accessToken, Guid merchantId, Guid id)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.PATCH;
            AddBearerAuthentication(accessToken);
            MerchantId = merchantId;
            Id = id;
            IsIdempotent = true;
        }
    }
}
