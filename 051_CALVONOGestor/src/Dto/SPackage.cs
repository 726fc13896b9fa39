namespace CALVONO.Gestor.Dto
{
    /// <summary>
    /// Licence package as stored locally; SContainer carries what the licence manager needs to
    /// read it.
    /// </summary>
    public class SPackage
    {
        public SContainer SContainer { get; set; }
    }

    /// <summary>
    /// Container of a licence package; BRK is handed to the licence manager with the package.
    /// </summary>
    public class SContainer
    {
        public string BRK { get; set; }
    }
}
