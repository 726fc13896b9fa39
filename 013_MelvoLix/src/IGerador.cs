namespace MelvoLix
{
    /// <summary>
    /// A generator turns one document's content into the text handed to the fiscal service.
    /// </summary>
    public interface IGerador
    {
        string ConverterParaTx2(bool emiteNFViaComponente);
    }
}
