namespace Consumer.ServiceAbstractions.Services.Geral.LogGeralModels
{
    /// <summary>
    /// Values of <see cref="NovoLogParam.Origem"/>.
    /// </summary>
    public static class LogSources
    {
        public const string CatalogoOnline = "CatalogoOnline";
    }
}
