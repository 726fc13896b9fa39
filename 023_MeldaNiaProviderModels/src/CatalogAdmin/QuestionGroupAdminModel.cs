using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    // Um grupo de opções de pergunta vinculado a um produto. Agrupa as
    // opções (QuestionGroupOptionAdminModel) desse produto.
    public class QuestionGroupAdminModel
    {
        /// <summary>
        /// ItemGroupId identifies the group. ProductId is the product it belongs to.
        /// </summary>
        public Guid ItemGroupId { get; set; }
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public Guid ProductCategoryId { get; set; }
        public string ProductCategoryName { get; set; }
        public List<QuestionGroupOptionAdminModel> Options { get; set; } = new List<QuestionGroupOptionAdminModel>();
    }
}
