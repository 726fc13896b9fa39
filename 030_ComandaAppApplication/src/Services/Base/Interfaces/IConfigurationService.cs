
/*
 * Reads settings asynchronously: negative stock for products and for insumos, minimum-stock
 * notification, card or Pix payment info, whether IVA is active, the IVA percentage, and
 * total-item summarizing.
 */
namespace ComandaApp.Application.Services.Base.Interfaces
{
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
}
