/*
 * TEF operation kinds with explicit values 0 to 3. Outra is zero and therefore the default.
 */
namespace Consumer.Services.Tef
{
    public enum TefTiposOperacao
    {
        Outra = 0,

        Venda = 1,

        Cancelamento = 2,

        Administrativa = 3
    }
}
