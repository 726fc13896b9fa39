namespace Consumer.ServiceAbstractions.Services.Fiscal
{
    /// <summary>
    /// Holds shared fiscal config keys; the group key is read-only, recomputed per access.
    /// </summary>
    public static class ConstantesConfigFiscal
    {
        /// <summary>
        /// Config do grupo de envio de NFC-e por estação
        /// </summary>
        public static string GrupoNFEstacao => "NF";
    }
}
