namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    /// <summary>Kind of a menu group sent to the online catalogue.</summary>
    public enum TipoGrupoCardapio
    {
        ItemGroup,
        Combo
    }
}
