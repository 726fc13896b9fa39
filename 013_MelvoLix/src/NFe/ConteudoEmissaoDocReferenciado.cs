namespace MelvoLix.NFe
{
    /// <summary>
    /// One referenced NF-e (group BA): its access key.
    /// </summary>
    public class ConteudoEmissaoDocReferenciado
    {
        public string BA02_refNFe { get; set; }
    }
}
