using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal
{
    /// <summary>Which family a fiscal document model belongs to: NF-e/NFC-e (TX2 of the NF-e layout) or SAT/MF-e.</summary>
    public static class FiscalExtensions
    {
        public static bool VerificarNFeNFCe(this ModelosDocumentoFiscal modelo)
            => modelo == ModelosDocumentoFiscal.NFe || modelo == ModelosDocumentoFiscal.NFCe;

        public static bool VerificarSat(this short modelo)
            => (ModelosDocumentoFiscal)modelo == ModelosDocumentoFiscal.CFeSAT || (ModelosDocumentoFiscal)modelo == ModelosDocumentoFiscal.MFeSAT;
    }
}
