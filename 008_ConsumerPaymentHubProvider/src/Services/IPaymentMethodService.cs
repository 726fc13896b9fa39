/*
 * Declares payment method lookups, either the methods of one user or a single method by id, each
 * with its own request and response types.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IPaymentMethodService
    {
        Task<UserPaymentMethodsResponse> GetByUserAsync(UserPaymentMethodsRequest request, CancellationToken cancellationToken = default);
        Task<PaymentMethodResponse> GetByIdAsync(GetPaymentMethodRequest request, CancellationToken cancellationToken = default);
    }
}
