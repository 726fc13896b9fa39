using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    // Opção de um grupo de pergunta.
    public class QuestionGroupOptionAdminModel
    {
        /// <summary>
        /// Id identifies this option in the group. ItemId is null when no menu item is linked.
        /// </summary>
        public Guid Id { get; set; }
        public Guid? ItemId { get; set; }
        public string AnswerForCustomer { get; set; }
    }
}
