namespace Consumer.Services.Fiscal
{
    public enum TiposCaminhoServidor
    {
        /// <summary>
        /// Fisico is 0, the default.
        /// </summary>
        Fisico,
        Compartilhado,
        // Other names the callers use.
        Local = Fisico, Web = Compartilhado, Remoto = Compartilhado, Rede = Compartilhado
    }
}
