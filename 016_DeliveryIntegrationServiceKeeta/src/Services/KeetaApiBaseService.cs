/*
 * Base for API clients: it holds logging switches and curl text, and its guard throws
 * RuleValidationException when the shared online settings are unset.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;

namespace DeliveryIntegration.Service.Keeta.Services;

public abstract class KeetaApiBaseService
{
    public bool WriteLog { get; set; } = false;
    public ILogger? Logger { get; set; }
    public string? CurlContent { get; protected set; }

    protected void ValidarConfiguracoesOnline()
    {
        if (KeetaFlyweight.OnlineSettings == null) throw new RuleValidationException("Configurações online não definidas");
    }
}
