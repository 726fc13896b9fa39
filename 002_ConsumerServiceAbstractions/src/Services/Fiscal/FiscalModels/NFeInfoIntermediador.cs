/*
 * Validation model for an intermediary entry: both strings are mandatory, and Codigo may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    public class NFeInfoIntermediador
    {
        public long? Codigo { get; set; }

        /// <summary>
        /// Length must be exactly 14 characters, and Required rejects an empty string.
        /// </summary>
        [Required]
        [StringLength(14, MinimumLength = 14)]
        public string YB02_CNPJ { get; set; }

        [Required]
        [StringLength(60, MinimumLength = 1)]
        public string YB03_idCadIntTran { get; set; }
    }
}
