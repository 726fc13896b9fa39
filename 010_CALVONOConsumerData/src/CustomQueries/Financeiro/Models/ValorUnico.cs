/*
 * Plain data holder with one settable decimal, Valor, and no logic.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class ValorUnico
    {
        public decimal Valor { get; set; }
    }
}
