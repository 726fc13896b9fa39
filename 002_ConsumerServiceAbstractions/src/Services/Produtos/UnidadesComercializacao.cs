namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// UNIDADECOMERCIALIZACAO.SIGLA of the units sold by weight or volume (as PRODUTOS.PorKgOuLt reads them).
    /// </summary>
    public static class UnidadesComercializacao
    {
        public const string Quilo = "kg";
        public const string Litro = "l";
    }
}
