namespace MelvoLix.Commom
{
    /// <summary>
    /// Data that only one way of sending needs; the generators test the concrete type.
    /// </summary>
    public abstract class ConteudoModeloBase
    {
    }

    /// <summary>
    /// Online NFC-e: the SaaS group the document is sent under.
    /// </summary>
    public class ConteudoModeloNFCe : ConteudoModeloBase
    {
        public string GrupoSaaS { get; set; }
    }
}
