/*
 * Declares the asynchronous contract for merchant polling: reading a merchant or its status,
 * publishing merchant data, opening hours and orders, and the polling and polling-ack calls. Each
 * method takes one request object and an optional cancellation token and returns a task of a typed
 * response.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using MeldaNia.Provider.Models.Polling;

namespace MeldaNia.Provider.Services;

public interface IPollingService
{
    /// <summary>
    /// GetMyMerchantAsync, GetMerchantAsync and PublishMerchantAsync all return MerchantResponse,
    /// so a publish result can be read like a fetched merchant.
    /// </summary>
    Task<MerchantResponse> GetMyMerchantAsync(GetMyMerchantRequest request, CancellationToken cancellationToken = default);

    Task<MerchantResponse> GetMerchantAsync(GetMerchantRequest request, CancellationToken cancellationToken = default);

    Task<MerchantStatusResponse> GetMerchantStatusAsync(MerchantStatusRequest request, CancellationToken cancellationToken = default);

    Task<MerchantResponse> PublishMerchantAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Opening hours return the plain Response from Consumer.Providers.Application.Models rather
    /// than merchant data.
    /// </summary>
    Task<Response> PublishMerchantOpeningHoursAsync(PublishMerchantOpeningHoursRequest request, CancellationToken cancellationToken = default);

    Task<OrderResponse> PublishOrderAsync(PublishOrderRequest request, CancellationToken cancellationToken = default);

    Task<SendPollingMerchantResponse> PollingAsync(SendPollingMerchantRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// The ack is a separate call with its own request type; nothing in the signatures ties it to
    /// an earlier PollingAsync result.
    /// </summary>
    Task<SendPollingAckMerchantResponse> PollingAckAsync(SendPollingAckMerchantRequest request, CancellationToken cancellationToken = default);
}
