/*
 * PATCH request that edits a merchant item, marked idempotent. Its editable fields mostly mirror
 * GetMerchantItemResponse and are nullable, so each can be left out.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class UpdateItemRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }

        // null para qualquer campo preserva o valor atual.
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The prices are nullable decimals, so 0 is a real value to send and stays distinct from
        /// null.
        /// </summary>
        public decimal? SalePrice { get; set; }
        public decimal? CostPrice { get; set; }
        public decimal? MinPrice { get; set; }
        public int? SortIndex { get; set; }
        /// <summary>
        /// The nullable channel flags allow one channel to change while the other keeps its value.
        /// </summary>
        public bool? SellOnline { get; set; }
        public bool? SellLocal { get; set; }
        public Guid? CategoryId { get; set; }
        /// <summary>
        /// ProductId has no counterpart in GetMerchantItemResponse, which exposes only the integer
        /// product external ids.
        /// </summary>
        public Guid? ProductId { get; set; }
        public int? ProductExternalId { get; set; }
        public int? ProductDetailsExternalId { get; set; }
        public int? ItemTypeId { get; set; }
        public Guid? SizeId { get; set; }
        public string MeasureUnit { get; set; }
        public bool? InternalOnly { get; set; }

        public UpdateItemRequest(string accessToken, Guid merchantId, Guid id)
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
