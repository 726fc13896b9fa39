/*
 * Short-backed choice between asynchronous (0) and synchronous (1) processing.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum TiposProcessamento : short
    {
        Assincrono = 0,
        Sincrono = 1
    }
}
