/*
 * Short-backed enum naming one CF-e SAT return status code.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum CodigosStatusRetornoCFeSAT : short
    {
        CupomCanceladoSucesso = 7000
    }
}
