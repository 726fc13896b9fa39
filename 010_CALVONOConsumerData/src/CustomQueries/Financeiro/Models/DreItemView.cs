/*
 * Plain data holder for one ordered row with twelve separate decimal columns, AnoMes01 to
 * AnoMes12, plus Total, which is set on its own and not computed from the columns here.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class DreItemView
    {
        public int Ordem { get; set; }
        public string Grupo { get; set; }
        public string ReceitaOuDespesa { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Separate properties rather than an array, so code filling or reading the twelve columns
        /// must address each one by name.
        /// </summary>
        public decimal AnoMes01 { get; set; }
        public decimal AnoMes02 { get; set; }
        public decimal AnoMes03 { get; set; }
        public decimal AnoMes04 { get; set; }
        public decimal AnoMes05 { get; set; }
        public decimal AnoMes06 { get; set; }
        public decimal AnoMes07 { get; set; }
        public decimal AnoMes08 { get; set; }
        public decimal AnoMes09 { get; set; }
        public decimal AnoMes10 { get; set; }
        public decimal AnoMes11 { get; set; }
        public decimal AnoMes12 { get; set; }
        public decimal Total { get; set; }
        public int Icon { get; set; }
        public string Format { get; set; }
        public string Explicacao { get; set; }
    }
}
