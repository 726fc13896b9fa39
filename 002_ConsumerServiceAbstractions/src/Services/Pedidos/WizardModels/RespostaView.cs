/*
 * Display row for one wizard answer: its description, order, type, tag, unit value and a quantity
 * that may be null.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.WizardModels
{
    public class RespostaView
    {
        public string Descricao { get; set; }
        public int Ordem { get; set; }
        public decimal? Qtde { get; set; }
        public string Tag { get; set; }
        public string Tipo { get; set; }
        public decimal Vunit { get; set; }
    }
}
