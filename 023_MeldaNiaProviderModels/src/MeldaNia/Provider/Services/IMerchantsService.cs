/*
 * Declares the asynchronous contract for reading merchant data: the merchant itself, delivery,
 * payment methods and schedules, plus schedule validation, customer lookup, customer address
 * upsert and image publishing. Each method takes one request object and an optional cancellation
 * token.
 */
using System.Threading;
using System.Threading.Tasks;
using MeldaNia.Provider.Models.Merchants;

namespace MeldaNia.Provider.Services;

public interface IMerchantsService
{
    /// <summary>
    /// GetAsync is overloaded; the compiler picks between the URL-based and id-based lookup from
    /// the request's static type, and both return GetMerchantResponse.
    /// </summary>
    Task<GetMerchantResponse> GetAsync(GetMerchantByUrlRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantResponse> GetAsync(GetMerchantRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantDeliveryResponse> GetDeliveryAsync(GetMerchantDeliveryRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantPaymentMethodsResponse> GetPaymentMethodsAsync(GetMerchantPaymentMethodsRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantSchedulesResponse> GetSchedulesAsync(GetMerchantSchedulesRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Validation has its own response type, separate from GetSchedulesAsync, which returns the
    /// schedules themselves.
    /// </summary>
    Task<ValidateMerchantScheduleResponse> ValidateScheduleAsync(ValidateMerchantScheduleRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// This parameter is named customerRequest, not request as elsewhere, which matters to callers
    /// using named arguments.
    /// </summary>
    Task<GetMerchantCustomerResponse> GetCustomerAsync(GetMerchantCustomerRequest customerRequest, CancellationToken cancellationToken = default);

    /// <summary>
    /// One call covers both adding and updating a customer address; the request decides which
    /// applies.
    /// </summary>
    Task<MerchantCustomerAddressResponse> AddOrUpdateCustomerAddressAsync(AddOrUpdateCustomerAddressRequest request, CancellationToken cancellationToken = default);

    Task<PublishMerchantImagesResponse> PublishImagesAsync(PublishMerchantImagesRequest request, CancellationToken cancellationToken = default);
}
