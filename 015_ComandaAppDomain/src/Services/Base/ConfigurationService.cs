/*
 * Reads the app's feature switches and tax settings as typed async values, each method asking the
 * configuration repository for one fixed setting key. No value is cached here, so every call goes
 * back to the repository. The VAT percentage is read through the integer getter and returned as a
 * decimal.
 */
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Services.Base.Interfaces;

namespace ComandaApp.Domain.Services.Base;

public class ConfigurationService : IConfigurationService
{
    private readonly IConfigurationRepository _configurationRepository;

    public ConfigurationService(IConfigurationRepository configurationRepository)
    {
        _configurationRepository = configurationRepository;
    }

    public async Task<bool> ExigirInfoPagtoCartaoPixAsync()
    {
        return await _configurationRepository.GetBoolValueAsync("ExigirInfoPagtoCartaoPix");
    }

    public async Task<bool> NotificaEstoqueMinimoAsync()
    {
        return await _configurationRepository.GetBoolValueAsync("NotificaEstoqueMinimo");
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

    public async Task<decimal> IvaPercentualAsync()
    {
        // The setting is read with the integer getter rather than a decimal one, and the awaited
        // value is returned as the method's decimal result.
        return await _configurationRepository.GetIntValueAsync("IvaPercentual");
    }

    public async Task<bool> ResumirTotalItensAsync()
    {
        return await _configurationRepository.GetBoolValueAsync("ResumirTotalItens");
    }
}
