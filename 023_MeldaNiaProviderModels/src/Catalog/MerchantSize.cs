/*
 * A merchant's catalog size, with an internal string id, an integer external id, an acronym
 * limited to three characters by StringLength, an optional MaxQtyParts, and a link to its size
 * type held both as SizeTypeId and as a navigation object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MeldaNia.Provider.Models.Catalog
{
    public class MerchantSize
    {
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public MerchantSize()
        {
        }

        public string Id { get; set; }//GUID InternalId.
        public int ExternalId { get; set; } //Identificador externo deste tamanho. Mais fácil de localizar.
        public string MerchantId { get; set; }
        public string Name { get; set; }
        [StringLength(3)]
        public string Acronym { get; set; }
        public string SizeTypeId { get; set; }
        public int? MaxQtyParts { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }

        public MerchantSizeType SizeType { get; set; }
    }
}
