/*
 * Display form of SegmentoConfigDto, with Operador held as text instead of FilterOperators.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Segmentos
{
    public class SegmentoConfigModel
    {
        public int Codigo { get; set; }
        public string Parametro { get; set; }
        public string Operador { get; set; }
        public string Valor { get; set; }
    }
}
