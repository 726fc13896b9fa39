/*
 * Payable account states, stored as 0 Pendente, 1 Vencida and 2 Paga.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum StatusContaPagar
    {
        Pendente = 0,

        Vencida = 1,

        Paga = 2,
    }
}
