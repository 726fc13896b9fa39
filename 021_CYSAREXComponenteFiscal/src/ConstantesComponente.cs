/*
 * Shared compile-time constants: a consumer token and fixed folder paths for NFCe and NFe files.
 */
namespace CYSAREX.Componente.Fiscal
{
    public static class ConstantesComponente
    {
        public const string TokenConsumer = "YOUR_CONSUMER_TOKEN";

        /// <summary>
        /// Const values are copied into calling code at compile time, so changing these requires
        /// recompiling that code.
        /// </summary>
        public const string CaminhoInstallComponenteNFCeArquivos = @"C:\Program Files\GalroNix\NFCe\Arquivos";
        public const string CaminhoInstallComponenteNFeArquivos = @"C:\Program Files\GalroNix\NFe\Arquivos";
    }
}
