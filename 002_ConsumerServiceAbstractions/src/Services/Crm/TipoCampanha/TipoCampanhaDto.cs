/*
 * Type row with a short code, a Nome capped at 255 by StringLength, and a Sistema flag.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Services;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Crm.TipoCampanha
{
    public class TipoCampanhaDto
    {
        public short Codigo { get; set; }
        [StringLength(255)]
        public string Nome { get; set; }
        public bool Sistema { get; set; }
    }
}
