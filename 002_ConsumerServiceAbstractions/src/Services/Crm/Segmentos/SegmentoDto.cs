/*
 * Segment row with a short code, a Nome capped at 255 characters, and Sistema explicitly false by
 * default.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Services;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Crm.Segmentos
{
    public class SegmentoDto
    {
        public short Codigo { get; set; }
        [StringLength(255)]
        public string Nome { get; set; }
        public bool Sistema { get; set; } = false;
    }
}
