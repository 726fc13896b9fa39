/*
 * Short-backed enum naming one NFC-e return status code.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.Enumeradores
{
    public enum CodigosStatusRetornoNFCe : short
    {
        EventoRegistradoVinculado = 135
    }
}
