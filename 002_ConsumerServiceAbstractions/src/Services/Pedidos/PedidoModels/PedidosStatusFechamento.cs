namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    /// <summary>
    /// Closing state asked for an order: close and print the bill, or cancel the closing.
    /// </summary>
    public enum PedidosStatusFechamento
    {
        FecharEImprimir,
        CancelarFechamento
    }
}
