namespace Consumer.Services.Tef
{
    /// <summary>
    /// Agrupadores dos campos de configuração do TEF.
    /// </summary>
    public enum TefConfigGrupos
    {
        /// <summary>
        /// Explicit values keep stored group numbers stable if members are reordered.
        /// </summary>
        Geral = 0,
        PayGo = 1,
        Elgin = 2
    }
}
