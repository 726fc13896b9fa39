namespace CALVONO.Common
{
    /// <summary>
    /// Values of ETIQUETAS.TIPO (one letter); "P" is the default type of the category lists.
    /// </summary>
    public static class TiposCategoria
    {
        public const string Produtos = "P";
        public const string Complementos = "C";
        public const string Insumos = "I";
    }
}
