/*
 * Display form of TipoCampanhaDto with the same three fields and no length limit.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.TipoCampanha
{
    public class TipoCampanhaModel
    {
        public short Codigo { get; set; }
        public string Nome { get; set; }
        public bool Sistema { get; set; }
    }
}
