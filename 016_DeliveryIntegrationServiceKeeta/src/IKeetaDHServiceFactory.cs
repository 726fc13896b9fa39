namespace DeliveryIntegration.Service.Keeta
{
    /// <summary>
    /// The hub's service factory when it also builds the Keeta sign-in service.
    /// </summary>
    public interface IKeetaDHServiceFactory : IDHServiceFactory
    {
        IAuthKeetaService CreateAuthKeetaService();
    }
}
