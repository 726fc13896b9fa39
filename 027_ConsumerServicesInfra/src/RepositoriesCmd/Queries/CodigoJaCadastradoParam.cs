namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    /// <summary>
    /// A code already stored in a catalogue table; its property name names the IN parameters of
    /// the upload-stamp updates (@Codigo0, @Codigo1…).
    /// </summary>
    internal class CodigoJaCadastradoParam
    {
        public int Codigo { get; set; }
    }
}
