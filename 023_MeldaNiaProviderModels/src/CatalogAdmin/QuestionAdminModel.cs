/*
 * Admin view of a customer question. It holds the question text and answer rules, counts of
 * options and linked products, a flat option list and the per-product groups.
 */
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class QuestionAdminModel
    {
        public string Key { get; set; }
        public int? QuestionExternalId { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AnswerType { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// The answer bounds are nullable, so an absent bound stays null instead of reading as 0.
        /// </summary>
        public int? MinQtyAnswer { get; set; }
        public int? MaxQtyAnswer { get; set; }
        public int OptionCount { get; set; }
        public int LinkedProductCount { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// Options and Groups start as empty lists, so an unassigned model reads as empty rather
        /// than null.
        /// </summary>
        public List<QuestionOptionAdminModel> Options { get; set; } = new List<QuestionOptionAdminModel>();
        // Grupos que compartilham este texto de pergunta, com as opções de cada grupo.
        public List<QuestionGroupAdminModel> Groups { get; set; } = new List<QuestionGroupAdminModel>();
    }
}
