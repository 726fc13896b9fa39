/*
 * Selects which date field a financial query filters by; the stored numbers run from 0 to 3.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro
{
    public enum OpcoesFiltroData
    {
        DataRecebimento = 0,
        DataCredito = 1,
        DataAberturaPedido = 2,
        DataEmissaoNota = 3,
    }
}
