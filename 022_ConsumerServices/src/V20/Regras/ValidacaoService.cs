using Consumer.ServiceAbstractions.Services.Regras;

namespace Consumer.Services.V20.Regras
{
    /// <summary>
    /// Business-rule checks shared by the sale services; the checks come with their callers.
    /// </summary>
    public class ValidacaoService : ServiceUnit, IValidacaoService
    {
    }
}
