using System;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// Catalog category with string ids, unlike the Guid ids used by the featured models.
    /// </summary>
    public class MerchantCategory
    {
        public MerchantCategory() { }

        /// <summary>
        /// Identificador da categoria
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// O ExternalId da categoria em um merchant que está usando a ferramenta de importação para comparar e gerenciar dados importados via planilha.
        /// </summary>
        public int ExternalId { get; set; }
        
        /// <summary>
        /// Id do Merchant
        /// </summary>
        public string MerchantId { get; set; }

        /// <summary>
        /// Nome da categoria
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Ordem de apresentação da categoria
        /// </summary>
        public int SortIndex { get; set; }

        /// <summary>
        /// Data de criação da categoria
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        /// <summary>
        /// Data da última atualização da categoria
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
        
        /// <summary>
        /// Data de remoção da categoria
        /// </summary>
        public DateTime? DeletedAt { get; set; }
    }
}
