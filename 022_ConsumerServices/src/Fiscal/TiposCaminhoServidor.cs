namespace Consumer.Services.Fiscal
{
    public enum TiposCaminhoServidor
    {
        /// <summary>
        /// Fisico is 0, the default.
        /// </summary>
        Fisico,
        Compartilhado
    }
}
