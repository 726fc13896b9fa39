namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// Sucesso is 0, the default; the other members name where an error arose.
    /// </summary>
    public enum AreaPedidoOnline
    {
        Sucesso,
        ErroGeral,
        ErroMeldaNia,
        ErroDeliveryHub,
        ErroApiTerceiro,
        Todos,
    }
}
