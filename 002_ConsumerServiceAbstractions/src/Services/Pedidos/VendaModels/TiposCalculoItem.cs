namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    /// <summary>
    /// Selects which items are recalculated.
    /// </summary>
    public enum TiposCalculoItem
    {
        Todos,
        PartirDe,
        TotalNulo
    }
}
