using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Models;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Consumer
{
    /// <summary>
    /// Obtém o token de acesso do Consumer pelo callback das configurações.
    /// </summary>
    public class TokenConsumer
    {
        private readonly ILogger _logger;
        private readonly ConsumerSettingsModel _settings;

        public TokenConsumer(ILogger logger, ConsumerSettingsModel settings)
        {
            _logger = logger;
            _settings = settings;
        }

        /// <summary>
        /// Lança RuleValidationException quando não há callback ou ele não devolve token; origem
        /// entra no log.
        /// </summary>
        public async Task<string> ObterTokenAsync(string origem = null)
        {
            var callback = _settings?.GetAccessTokenCallback;
            if (callback == null)
                throw new RuleValidationException("Não foi possível obter o token do Consumer.");

            string token = await callback().ConfigureAwait(false);
            if (string.IsNullOrEmpty(token))
            {
                _logger?.WriteAlert($"Token do Consumer não obtido ({origem}).");
                throw new RuleValidationException("Não foi possível obter o token do Consumer.");
            }
            return token;
        }
    }
}
