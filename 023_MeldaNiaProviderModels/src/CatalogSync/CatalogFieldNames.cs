using System;
using System.Collections.Generic;
using System.Linq;

namespace MeldaNia.Provider.Models.CatalogSync
{
    /// <summary>
    /// Constantes compartilhadas entre o producer e o motor local para
    /// os nomes de campo da entidade <c>Item</c> (espelho do contrato público
    /// de UpdateItemRequest mais os read-only do feed).
    /// </summary>
    public static class CatalogFieldNames
    {
        /// <summary>
        /// Campos do feed que NÃO aceitam SET via motor local (têm sanitizadores numa ponta só).
        /// Aceitar configs com esses campos seria divergência silenciosa entre payload e Item.
        /// </summary>
        private static readonly HashSet<string> FeedOnlyFields = new HashSet<string>
        {
            "HasPhoto",
            "ImageFileName",
            "ChangedAt"
        };

        /// <summary>Indica se o campo é somente do feed (não aceita SET via motor local).</summary>
        public static bool IsFeedOnly(string fieldName) =>
            fieldName != null && FeedOnlyFields.Contains(fieldName);

        /// <summary>
        /// Names repeat across entities with the same string (Name, SortIndex), so the entity must
        /// come from context, not from the name.
        /// </summary>
        public static class ItemField
        {
            public const string Name = "Name";
            public const string Description = "Description";
            public const string SalePrice = "SalePrice";
            public const string SortIndex = "SortIndex";
            public const string SellOnline = "SellOnline";
            public const string SellLocal = "SellLocal";
            public const string CategoryId = "CategoryId";
            public const string Paused = "Paused";
            public const string CostPrice = "CostPrice";
            public const string MinPrice = "MinPrice";
            public const string ProductDetailsExternalId = "ProductDetailsExternalId";
            public const string ProductExternalId = "ProductExternalId";
            public const string ProductId = "ProductId";
            public const string ItemTypeId = "ItemTypeId";
            public const string SizeId = "SizeId";
            public const string MeasureUnit = "MeasureUnit";
            public const string InternalOnly = "InternalOnly";

            /// <summary>
            /// READ-ONLY feed: o Item NÃO sanitiza HasPhoto. Aceitar SET aqui
            /// produziria divergência silenciosa entre payload e Item.
            /// </summary>
            public const string HasPhoto = "HasPhoto";

            /// <summary>
            /// Listed in FeedOnlyFields, so IsFeedOnly rejects it like HasPhoto, even though it has
            /// no note here.
            /// </summary>
            public const string ImageFileName = "ImageFileName";
        }

        /// <summary>
        /// Item group fields. ItemId and Price share their strings with other entities.
        /// </summary>
        public static class ItemGroupField
        {
            public const string ItemId = "ItemId";
            public const string Name = "Name";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string Description = "Description";
            public const string SortIndex = "SortIndex";
            public const string MinQtyAnswer = "MinQtyAnswer";
            public const string MaxQtyAnswer = "MaxQtyAnswer";
            public const string MinQtyItems = "MinQtyItems";
            public const string MaxQtyItems = "MaxQtyItems";
            public const string IsRequired = "IsRequired";
            public const string GroupExternalId = "GroupExternalId";
            public const string GroupingType = "GroupingType";
            public const string QuestionExternalId = "QuestionExternalId";
        }

        /// <summary>
        /// Option fields. Quantity, Price and SortIndex share strings with ItemGroupField.
        /// </summary>
        public static class ItemOptionGroupField
        {
            public const string ItemGroupId = "ItemGroupId";
            public const string ItemId = "ItemId";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string AnswerForCustomer = "AnswerForCustomer";
            public const string AnswerForMerchant = "AnswerForMerchant";
            public const string MinQty = "MinQty";
            public const string MaxQty = "MaxQty";
            public const string MultipleOf = "MultipleOf";
            public const string PromoPrice = "PromoPrice";
            public const string Description = "Description";
            public const string SortIndex = "SortIndex";
            public const string OptionExternalId = "OptionExternalId";
        }

        /// <summary>
        /// ChangedAt is in FeedOnlyFields. Because the check is by name only, "ChangedAt" is
        /// feed-only whichever entity asks.
        /// </summary>
        public static class CategoryField
        {
            public const string Name = "Name";
            public const string SortIndex = "SortIndex";
            public const string ExternalId = "ExternalId";
            public const string ChangedAt = "ChangedAt";
        }

        /// <summary>
        /// Size fields. ExternalId shares its string with CategoryField and SizeTypeField.
        /// </summary>
        public static class SizeField
        {
            public const string Name = "Name";
            public const string Acronym = "Acronym";
            public const string SizeTypeId = "SizeTypeId";
            public const string MaxQtyParts = "MaxQtyParts";
            public const string ExternalId = "ExternalId";
        }

        /// <summary>
        /// Smallest set: just Name and ExternalId.
        /// </summary>
        public static class SizeTypeField
        {
            public const string Name = "Name";
            public const string ExternalId = "ExternalId";
        }
    }
}
