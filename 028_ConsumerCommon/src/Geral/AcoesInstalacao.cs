namespace Consumer.Common.Geral
{
    /// <summary>
    /// Action an installation type asks for; <see cref="Nenhuma"/> when there is nothing to do.
    /// </summary>
    public enum AcoesInstalacao
    {
        Nenhuma = 0,
    }
}
