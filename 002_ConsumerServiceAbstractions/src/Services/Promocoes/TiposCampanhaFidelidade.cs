namespace Consumer.ServiceAbstractions.Services.Promocoes
{
    /// <summary>
    /// Kind of loyalty campaign whose summaries are selected.
    /// </summary>
    public enum TiposCampanhaFidelidade
    {
        Fidelidade
    }
}
