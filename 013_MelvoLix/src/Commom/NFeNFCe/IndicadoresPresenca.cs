namespace MelvoLix.Commom.NFeNFCe
{
    /// <summary>
    /// indPres (B25b), the buyer's presence, with the layout's codes.
    /// </summary>
    public enum IndicadoresPresenca : byte
    {
        NaoSeAplica = 0,
        OperacaoPresencial = 1,
        NaoPresencialInternet = 2,
        NaoPresencialTeleatendimento = 3,
        NFCeEntregaDomicilio = 4,
        NaoPresencialOutros = 9
    }
}
