/*
 * Plain data holder: an integer month, a group label, and separate decimal receita and despesa
 * values.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
   public class ItemDRE
    {
        public int Mes { get; set; }
        public string Grupo { get; set; }
        public decimal ValorReceita { get; set; }
        public decimal ValorDespesa { get; set; }

    }
}
