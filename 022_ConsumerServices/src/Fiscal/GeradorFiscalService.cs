namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Legacy fiscal generator: ServiceCreator still hands it out; the emission itself is done by
    /// NFCeService and NFeService.
    /// </summary>
    public class GeradorFiscalService : ServiceContext
    {
    }
}
