/*
 * Plain data holder with one settable decimal, Valor, and no logic.
 */
namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class Card
    {
        public decimal Valor { get; set; }
    }
}
