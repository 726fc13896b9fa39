namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// Legacy MeldaNia service: ServiceCreator still hands it out; the integration itself is
    /// MeldaNiaIntegracaoService.
    /// </summary>
    public class MeldaNiaService : ServiceContext
    {
    }
}
