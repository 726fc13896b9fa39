/*
 * Card operator codes stored as short; Outros is 99.
 */
namespace CALVONO.Common
{
    public enum OperadorasCartao : short
    {
        /// <summary>
        /// Outros
        /// </summary>
        Outros = 99,
        Iugu = 18,
        TefElgin = 19,
        ConsumerPay = 20
    }
}
