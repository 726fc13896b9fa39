namespace Consumer.CommonObjects
{
    /// <summary>
    /// Valores de sim/não gravados como texto nas colunas do banco ("S"/"N").
    /// </summary>
    public static class OpcoesSN
    {
        public const string Sim = "S";
        public const string Nao = "N";
    }

    /// <summary>
    /// Valores de sim/não gravados como número nas colunas do banco.
    /// </summary>
    public static class OpcoesSNNumero
    {
        public const int Sim = 1;
    }
}
