/*
 * Flow a fiscal note is issued from: order closing, the NFC-e screen, or the NF-e screen.
 */
namespace Consumer.Services.Fiscal.NFCe
{
    public enum TiposEmissaoNotaFiscal
    {
        FechamentoPedidoTela,
        TelaEmissaoNFCe,
        TelaEmissaoNFe,
    }
}
