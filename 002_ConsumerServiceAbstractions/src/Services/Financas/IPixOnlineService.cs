/*
 * Declares asynchronous Pix payment generation, status checks and cancellation by pagamentoId,
 * each wrapping a TransacaoPagamentoPix. Alongside them are a settable DefinicoesPagtoPix
 * property, a hub token getter and a status formatter.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels;
using System.Threading.Tasks;

namespace Consumer.ServiceAbstractions.Services.Financas
{
    public interface IPixOnlineService
    {
        DefinicoesPagamentoPix DefinicoesPagtoPix { get; set; }

        string GetUserPaymentHubToken();
        Task<SingleResponse<TransacaoPagamentoPix>> GerarPagamento();

        Task<SingleResponse<TransacaoPagamentoPix>> VerificarStatus(string pagamentoId);
        Task<SingleResponse<TransacaoPagamentoPix>> CancelarPagamento(string pagamentoId, bool forcarCancto = false);

        string StatusPixOnlineFormatado(string status);
    }
}
