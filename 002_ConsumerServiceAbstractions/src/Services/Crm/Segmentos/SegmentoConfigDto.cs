/*
 * One rule of a segment: a Parametro, a FilterOperators Operador and a Valor, with both texts
 * capped at 255. CodigoSegmento ties the rule to SegmentoDto's short Codigo.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using Consumer.Abstractions.Services;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Crm.Segmentos
{
    public class SegmentoConfigDto
    {
        public int Codigo { get; set; }
        public short CodigoSegmento { get; set; }
        [StringLength(255)]
        public string Parametro { get; set; }
        public FilterOperators Operador { get; set; }
        [StringLength(255)]
        public string Valor { get; set; }
    }
}
