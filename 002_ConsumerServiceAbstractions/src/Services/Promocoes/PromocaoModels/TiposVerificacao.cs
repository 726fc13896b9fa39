namespace Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels
{
    /// <summary>
    /// What a promotion check looks at: the item being added, the quantity already in the order, or the subgroup.
    /// </summary>
    public enum TiposVerificacao
    {
        Item,
        Quantidade,
        Subgrupo
    }
}
