namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Legacy sale service: ServiceCreator still hands it out; sales go through the V20 VendaHubService.
    /// </summary>
    public class VendaService : ServiceContext
    {
    }
}
