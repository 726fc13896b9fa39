/*
 * Card acquirer codes stored as short; only Outros, 999, is defined.
 */
namespace CALVONO.Common
{
    public enum CredenciadorasCartao : short
    {
        /// <summary>
        /// Outros
        /// </summary>
        Outros = 999
    }
}
