/*
 * Reads individual system settings by fixed key names through the configuration repository and
 * exposes each one as a typed async flag or number. Each method makes its own repository call, so
 * callers that need several settings make several reads.
 */
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Domain.Repositories.Base;

namespace ComandaApp.Application.Services.Base
{
    public class ConfigurationService(
        IConfigurationRepository configurationRepository) : IConfigurationService
    {
        private readonly IConfigurationRepository _configurationRepository = configurationRepository;

        public async Task<bool> ExigirInfoPagtoCartaoPixAsync()
        {
            return await _configurationRepository.GetBoolValueAsync("ExigirInfoPagtoCartaoPix");
        }

        /// <summary>
        /// Always reports false without reading the repository, so a stored value for this setting
        /// has no effect through this service.
        /// </summary>
        public Task<bool> NotificaEstoqueMinimoAsync()
        {
            return Task.FromResult(false);
        }

        public async Task<bool> PermiteEstoqueNegativoInsumosAsync()
        {
            return await _configurationRepository.GetBoolValueAsync("PermiteEstoqueNegativoInsumos");
        }

        public async Task<bool> PermiteEstoqueNegativoProdutosAsync()
        {
            return await _configurationRepository.GetBoolValueAsync("PermiteEstoqueNegativoProdutos");
        }

        public async Task<bool> IvaAtivoAsync()
        {
            return await _configurationRepository.GetBoolValueAsync("IvaAtivo");
        }

        /// <summary>
        /// The percentage is read as an integer and widened to decimal, so a stored 12 returns 12m
        /// and fractional percentages cannot come through this path.
        /// </summary>
        public async Task<decimal> IvaPercentualAsync()
        {
            return await _configurationRepository.GetIntValueAsync("IvaPercentual");
        }

        public async Task<bool> ResumirTotalItensAsync()
        {
            return await _configurationRepository.GetBoolValueAsync("ResumirTotalItens");
        }
    }
}
