namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Queues the catalog rows still to publish to the online catalog.
    /// </summary>
    public interface ISincronizacaoCatalogoService
    {
    }
}
