namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    /// <summary>
    /// MeldaNia takes its value implicitly as 5, the number after iFood's 4. Adding a member
    /// between them would shift it.
    /// </summary>
    public enum OrigensPedidoOnline
    {
        Nenhum,
        iFood = 4,
        MeldaNia,
        DeliveryHub = 7
    }
}
