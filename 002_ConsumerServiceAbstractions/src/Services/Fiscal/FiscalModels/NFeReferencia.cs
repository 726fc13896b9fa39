/*
 * Reference to another document key: BA02_refNFe is required and holds at most 44 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    public class NFeReferencia
    {
        public long? Codigo { get; set; }

        [Required]
        [StringLength(44)]
        public string BA02_refNFe { get; set; }
    }
}
