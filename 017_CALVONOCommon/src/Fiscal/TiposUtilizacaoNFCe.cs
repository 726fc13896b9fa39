namespace CALVONO.Common.Fiscal
{
    /// <summary>
    /// Values of CONFIGNFCE.UTILIZANFCE: 1 when NFC-e is issued.
    /// </summary>
    public enum TiposUtilizacaoNFCe : short
    {
        NFCe = 1
    }
}
