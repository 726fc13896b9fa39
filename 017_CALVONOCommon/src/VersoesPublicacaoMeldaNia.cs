namespace CALVONO.Common
{
    /// <summary>
    /// Versions of the online menu publication (parameter MdVersaoPublicacao): V1 publishes the
    /// whole catalog, V2 publishes only the changes queued in FILASINCRONIZACAO.
    /// </summary>
    public static class VersoesPublicacaoMeldaNia
    {
        public const int V1 = 1;
        public const int V2 = 2;
    }
}
