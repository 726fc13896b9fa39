namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    /// <summary>
    /// Explicit short values, where MeldaNia is 6. In OrigensPedidoOnline it is 5, so convert
    /// between the two by name, not by number.
    /// </summary>
    public enum ProvedoresOrigem : short
    {
        Nenhum,
        Ifood = 4,
        MeldaNia = 6,
        Didi = 9,
        OpenDelivery = 10,
        Keeta = 11
    }
}
