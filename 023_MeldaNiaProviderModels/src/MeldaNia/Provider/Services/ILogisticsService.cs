/*
 * Declares the asynchronous contract for logistics: address lookup by zip code, reverse geocoding
 * and coordinate lookup, publishing and deleting merchants, and managing merchant delivery areas.
 * Every method takes one request object plus an optional cancellation token and returns a task of
 * a dedicated response type.
 */
using System.Threading;
using System.Threading.Tasks;
using MeldaNia.Provider.Models.Logistics;

namespace MeldaNia.Provider.Services;

public interface ILogisticsService
{
    /// <summary>
    /// Forward lookups by zip code and by latitude and longitude, and reverse geocoding, are three
    /// separate calls with distinct request types.
    /// </summary>
    Task<GetAddressByZipCodeResponse> GetZipCodeAsync(GetAddressByZipCodeRequest request, CancellationToken cancellationToken = default);

    Task<GetReverseGeocodingResponse> GetReverseGeocodingAsync(GetReverseGeocodingRequest request, CancellationToken cancellationToken = default);

    Task<GetLatitudeLongitudeResponse> GetLatitudeLongitudeAsync(GetLatitudeLongitudeRequest request, CancellationToken cancellationToken = default);

    Task<PublishMerchantResponse> PublishMerchantAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default);

    Task<DeleteMerchantResponse> DeleteMerchantAsync(DeleteMerchantRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantDeliveryAreasResponse> GetMerchantDeliveryAreasAsync(GetMerchantDeliveryAreasRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Resolves a delivery area for a customer, separate from GetMerchantDeliveryAreasAsync, which
    /// lists a merchant's areas.
    /// </summary>
    Task<GetMerchantDeliveryAreaByCustomerResponse> GetMerchantDeliveryAreaByCustomerAsync(GetMerchantDeliveryAreaByCustomerRequest request, CancellationToken cancellationToken = default);

    Task<GetMerchantsByAddressResponse> GetMerchantsByAddressAsync(GetMerchantsByAddressRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns PublishAreaResponse, whose name does not follow the request type's name, unlike the
    /// delete counterpart below.
    /// </summary>
    Task<PublishAreaResponse> PublishMerchantDeliveryAreasAsync(PublishMerchantDeliveryAreasRequest request, CancellationToken cancellationToken = default);

    Task<DeleteMerchantDeliveryAreasResponse> DeleteMerchantDeliveryAreasAsync(DeleteMerchantDeliveryAreasRequest request, CancellationToken cancellationToken = default);

    Task<GetDeliveryAreasByMerchantsResponse> GetDeliveryAreasByMerchantsAsync(GetDeliveryAreasByMerchantsRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Regional and multi-merchant area queries each take one request, so the regions or merchants
    /// travel inside that object.
    /// </summary>
    Task<GetDeliveryAreasForRegionsResponse> GetDeliveryAreasForRegionsAsync(GetDeliveryAreasForRegionsRequest request, CancellationToken cancellationToken = default);
}
