namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Legacy product reclassification service: ServiceCreator still hands it out; the validation
    /// of a reclassification lives in ValidadorFiscalService.
    /// </summary>
    public class ReclassificacaoService : ServiceContext
    {
    }
}
