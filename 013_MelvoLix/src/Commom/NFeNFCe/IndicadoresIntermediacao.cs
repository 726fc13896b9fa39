namespace MelvoLix.Commom.NFeNFCe
{
    /// <summary>
    /// indIntermed (B25c): 0 no intermediary, 1 sale on a third party's site or platform.
    /// </summary>
    public enum IndicadoresIntermediacao : byte
    {
        SemIntermediador = 0,
        SitePlataformaTerceiros = 1
    }
}
