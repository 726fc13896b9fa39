namespace Consumer.ServiceAbstractions.Services.Crm.TipoCampanha
{
    /// <summary>
    /// Enum com todos os tipos de Campanha
    /// </summary>
    public enum TiposCampanha : short
    {
        /// <summary>
        /// Values are short to match the campaign type codes of ICrmTipoCampanhaService.
        /// </summary>
        Reativacao = 1,
        Fidelizacao = 2,
        RecuperacaoVendas = 3,
        Avaliacao = 4,
    }
}
