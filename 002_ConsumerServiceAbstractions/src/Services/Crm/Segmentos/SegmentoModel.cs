/*
 * Display form of SegmentoDto without the Nome length limit.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Segmentos
{
    public class SegmentoModel
    {
        public short Codigo { get; set; }
        public string Nome { get; set; }
        public bool Sistema { get; set; }
    }
}
