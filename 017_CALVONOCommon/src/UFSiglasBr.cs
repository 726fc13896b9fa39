namespace CALVONO.Common
{
    /// <summary>
    /// Abbreviations (siglas) of the Brazilian states, as stored in the UF fields.
    /// </summary>
    public static class UFSiglasBr
    {
        public const string RioJaneiro = "RJ";
        public const string SantaCatarina = "SC";
    }
}
