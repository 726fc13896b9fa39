/*
 * One option of a question in the admin view, which may point to a catalog item through ItemId and
 * ItemTypeId.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class QuestionOptionAdminModel
    {
        public string Label { get; set; }
        public Guid? ItemId { get; set; }
        public int? ItemTypeId { get; set; }
        // Resposta exibida ao cliente.
        public string AnswerForCustomer { get; set; }
        // Rótulo exibido ao lojista.
        public string AnswerForMerchant { get; set; }
        /// <summary>
        /// SortIndex defaults to 0, so options that were never sorted all share position 0.
        /// </summary>
        public int? OptionExternalId { get; set; }
        public int SortIndex { get; set; }
    }
}
