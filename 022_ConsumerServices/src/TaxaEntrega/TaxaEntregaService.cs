namespace Consumer.Services.TaxaEntrega
{
    /// <summary>
    /// Legacy (pre-V20) delivery-fee service: finds the fee of an address by postcode or area mapping.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class TaxaEntregaService : ServiceContext
    {
    }
}
