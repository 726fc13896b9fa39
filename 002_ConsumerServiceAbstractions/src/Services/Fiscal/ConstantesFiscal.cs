namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    /// <summary>
    /// Fixed limits and defaults for fiscal emission. The payment limits differ by document type,
    /// so code that sizes or validates payment lists must pick the one for the document being
    /// issued.
    /// </summary>
    public static class ConstantesFiscal
    {
        /// <summary>
        /// Número de pagamentos existentes por NFe/NFCe
        /// Diferentes dos pagamentos existentes por SAT
        /// </summary>
        public static int NumeroPagamentosNfceNfe { get { return 100; } }

        /// <summary>
        /// Número de pagamentos existentes por SAT
        /// Diferentes dos pagamentos existentes por NFe/NFCe
        /// </summary>
        public static int NumeroPagamentosSat { get { return 10; } }

        /// <summary>
        /// Country code paired with NomePais; both are written together as the country of Brazilian
        /// addresses.
        /// </summary>
        public static short CodigoPais { get { return 1058; } } //Brasil
        public static string NomePais { get { return "BRASIL"; } } //Brasil
        public static string GrupoNFEstacao { get { return "NF"; } }

        /// <summary>
        /// Número máximo de tentativas para criar o XmlBase
        /// </summary>
        public static short NumeroTentativasXml { get { return 5; } }
    }
}
