/*
 * Holds two settable strings, Mensagem and Detalhe.
 */
namespace Consumer.Abstractions.Operations
{
    public interface IInfoDetalhe
    {
        string Mensagem { get; set; }
        string Detalhe { get; set; }
    }
}
