/*
 * Named boolean settings for negative stock on products and inputs, minimum-stock notices,
 * card/PIX payment info, VAT and summarised item totals, plus the VAT percentage as a decimal.
 */
namespace ComandaApp.Domain.Services.Base.Interfaces;

public interface IConfigurationService
{
    Task<bool> PermiteEstoqueNegativoProdutosAsync();
    Task<bool> PermiteEstoqueNegativoInsumosAsync();
    Task<bool> NotificaEstoqueMinimoAsync();
    Task<bool> ExigirInfoPagtoCartaoPixAsync();
    Task<bool> IvaAtivoAsync();
    Task<decimal> IvaPercentualAsync();
    Task<bool> ResumirTotalItensAsync();
}
