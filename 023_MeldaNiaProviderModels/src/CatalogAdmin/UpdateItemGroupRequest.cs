/*
 * PATCH request that changes one item group of a merchant, marked idempotent. GroupingType comes
 * from the Catalog namespace imported above.
 */
using System;
using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.Catalog;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class UpdateItemGroupRequest : Request
    {
        public Guid MerchantId { get; set; }
        public Guid Id { get; set; }

        // null para qualquer campo preserva o valor atual.
        public GroupingType? GroupingType { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Quantity, Price and the item bounds are decimals, while the answer bounds are ints, so
        /// fractional amounts fit only the item side.
        /// </summary>
        public decimal? Quantity { get; set; }
        public decimal? Price { get; set; }
        public string Description { get; set; }
        public int? SortIndex { get; set; }
        public int? MinQtyAnswer { get; set; }
        public int? MaxQtyAnswer { get; set; }
        public decimal? MinQtyItems { get; set; }
        public decimal? MaxQtyItems { get; set; }
        public bool? IsRequired { get; set; }
        public int? GroupExternalId { get; set; }
        // Pergunta ao cliente vinculada a este grupo. null preserva o valor atual.
        public int? QuestionExternalId { get; set; }

        /// <summary>
        /// The constructor sets only the merchant id, group id and transport settings. Every
        /// optional field, QuestionExternalId included, starts null.
        /// </summary>
        public UpdateItemGroupRequest(string accessToken, Guid merchantId, Guid id)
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
