/*
 * Short-backed kinds of returned result: synchronous or asynchronous authorization, an
 * asynchronous receipt query, and cancellation.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum TiposRetorno : short
    {
        AutorizacaoSincrona = 0,
        AutorizacaoAssincrona = 1,
        ConsultaReciboAutorizacaoAssincrona = 2,
        Cancelamento = 3,
    }
}
