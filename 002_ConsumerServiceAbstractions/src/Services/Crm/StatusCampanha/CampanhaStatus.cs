namespace Consumer.ServiceAbstractions.Services.Crm.StatusCampanha
{
    /// <summary>
    /// Enum com todos os status possíveis das campanhas
    /// </summary>
    public enum CampanhaStatus : short
    {
        /// <summary>
        /// Values are short and may be persisted, so existing numbers should not be reassigned.
        /// </summary>
        Ativa = 1,
        Pausada = 2,
        Concluida = 3,
        Excluida = 4,
    }
}
