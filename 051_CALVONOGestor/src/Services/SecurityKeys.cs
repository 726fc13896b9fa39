namespace CALVONO.Gestor.Services
{
    /// <summary>
    /// Names of the key material handed to the licence manager and to the legacy cipher. The material
    /// itself is not part of this source and none is made here: every value is null, and the two
    /// classes that take them refuse to read or write protected content.
    /// </summary>
    public static class SecurityKeys
    {
        public static readonly string K1 = null;
        public static readonly string K2 = null;
        public static readonly string K3 = null;
        public static readonly string DelimitadorEsquerda = null;
        public static readonly string DelimitadorDireita = null;
    }
}
