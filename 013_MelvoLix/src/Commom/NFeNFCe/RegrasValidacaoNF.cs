namespace MelvoLix.Commom.NFeNFCe
{
    public static class RegrasValidacaoNF
    {
        /// <summary>
        /// NT 2020.006: the intermediary indicator is required for the non-presential sales
        /// (internet, phone, home delivery, other), indPres 2, 3, 4 and 9.
        /// </summary>
        public static bool VerificarNecessidadeIndicativoIntermediador(IndicadoresPresenca indicadorPresenca)
        {
            switch (indicadorPresenca)
            {
                case IndicadoresPresenca.NaoPresencialInternet:
                case IndicadoresPresenca.NaoPresencialTeleatendimento:
                case IndicadoresPresenca.NFCeEntregaDomicilio:
                case IndicadoresPresenca.NaoPresencialOutros:
                    return true;
                default:
                    return false;
            }
        }
    }
}
