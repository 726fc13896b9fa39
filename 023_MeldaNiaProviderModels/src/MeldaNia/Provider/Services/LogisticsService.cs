/*
 * Wraps the logistics endpoints of the MeldaNia API. Each method writes an absolute ResourceUrl
 * onto the caller's request object, built from LogisticsApiAddress plus a fixed path and sometimes
 * an id from the request. It then hands the request to the inherited RequestAsync and returns the
 * typed response. The four methods that publish or delete merchants or delivery areas first
 * require HasAuthentication and throw UnauthorizedAccessException otherwise; the eight zip code,
 * geocoding and lookup methods send without that check. Only GetMerchantsByAddressAsync does work
 * after the call, parsing the raw body again when the typed list came back null.
 */
using MeldaNia.Provider.Models.Logistics;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using System.Net.Http;
using Consumer.Providers.Application.Services;
using Consumer.Core.Json;
using System.Collections.Generic;

namespace MeldaNia.Provider.Services
{
    public class LogisticsService :  BaseService, ILogisticsService
    {
        /// <summary>
        /// Only LogisticsApiAddress is read from these settings. The field is stored without a null
        /// check, so a null settings object fails at the first URL build rather than at
        /// construction.
        /// </summary>
        private readonly MeldaNiaSettings _settings;

        /// <summary>
        /// The HTTP factory, logger and optional initOptions callback go straight to BaseService;
        /// this class adds only the settings.
        /// </summary>
        public LogisticsService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null) :
            base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        #region ZipCode

        public async Task<GetAddressByZipCodeResponse> GetZipCodeAsync(GetAddressByZipCodeRequest request, CancellationToken cancellationToken = default)
        {
            // The zip code is placed in the path as-is. With ZipCode "12345" the URL ends in
            // /addresses/zipCode/12345, and a null ZipCode interpolates as empty, leaving the path
            // ending in /zipCode/.
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/addresses/zipCode/{request.ZipCode}";
            var response = await base.RequestAsync
                        <GetAddressByZipCodeRequest, GetAddressByZipCodeResponse>(request, cancellationToken);
            return response;
        }
        #endregion ZipCode

        #region Geocoding

        /// <summary>
        /// Async Method to get the Reverse Geocoding
        /// </summary>
        public async Task<GetReverseGeocodingResponse> GetReverseGeocodingAsync(GetReverseGeocodingRequest request, CancellationToken cancellationToken = default)
        {
            // The path carries no coordinates, so the location has to travel in the request's
            // other fields.
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/addresses/reverse";
            var response = await base.RequestAsync
                         <GetReverseGeocodingRequest, GetReverseGeocodingResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Async Method to Get Latitude and Longitude from a address
        /// </summary>
        public async Task<GetLatitudeLongitudeResponse> GetLatitudeLongitudeAsync(GetLatitudeLongitudeRequest request, CancellationToken cancellationToken = default)
        {
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/addresses/latitude-longitude";
            var response = await base.RequestAsync
                        <GetLatitudeLongitudeRequest, GetLatitudeLongitudeResponse>(request, cancellationToken);
            return response;
        }
        #endregion Geocoding

        #region Merchants

        public async Task<PublishMerchantResponse> PublishMerchantAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default)
        {
            // The check runs before ResourceUrl is set, so an unauthenticated request throws
            // without being changed or sent.
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants";

            var response = await base.RequestAsync
                        <PublishMerchantRequest, PublishMerchantResponse>(request, cancellationToken);
            return response;
        }

        public async Task<DeleteMerchantResponse> DeleteMerchantAsync(DeleteMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // This uses the same URL as PublishMerchantAsync, and neither method sets Method. The
            // two calls therefore differ only by the HTTP method each request type already
            // carries.
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants";

            var response = await base.RequestAsync
                        <DeleteMerchantRequest, DeleteMerchantResponse>(request, cancellationToken);
            return response;
        }

        public async Task<GetMerchantDeliveryAreaByCustomerResponse> GetMerchantDeliveryAreaByCustomerAsync(GetMerchantDeliveryAreaByCustomerRequest request, CancellationToken cancellationToken = default)
        {
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants/delivery-areas/customer";
            var response = await base.RequestAsync<GetMerchantDeliveryAreaByCustomerRequest, GetMerchantDeliveryAreaByCustomerResponse>(request, cancellationToken);
            return response;
        }

        public async Task<GetMerchantDeliveryAreasResponse> GetMerchantDeliveryAreasAsync(GetMerchantDeliveryAreasRequest request, CancellationToken cancellationToken = default)
        {
            // With MerchantId "42" the path is /merchants/42/delivery-areas. A null MerchantId
            // interpolates as empty, giving /merchants//delivery-areas.
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants/{request.MerchantId}/delivery-areas";

            var response = await base.RequestAsync
                        <GetMerchantDeliveryAreasRequest, GetMerchantDeliveryAreasResponse>(request, cancellationToken);
            return response;
        }

        public async Task<GetMerchantsByAddressResponse> GetMerchantsByAddressAsync(GetMerchantsByAddressRequest request, CancellationToken cancellationToken = default)
        {
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants/by-address";
            var response = await base.RequestAsync
                        <GetMerchantsByAddressRequest, GetMerchantsByAddressResponse>(request, cancellationToken);

            // The fallback runs only when the base reports no error. If the typed Merchants came
            // back null but the raw JSON text is present, the body is parsed again as a list of
            // MerchantFeeResponse, so a body that deserializes to a list still fills Merchants. A
            // null or empty body leaves Merchants null.
            if (!response.HasError())
                if (response.Merchants == null && !string.IsNullOrEmpty(response.JsonResponse))
                    response.Merchants = JsonConverter.Deserialize<IList<MerchantFeeResponse>>(response.JsonResponse, null);
            return response;
        }

        public async Task<PublishAreaResponse> PublishMerchantDeliveryAreasAsync(PublishMerchantDeliveryAreasRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // Method is forced to POST whatever the request held before, because
            // DeleteMerchantDeliveryAreasAsync targets the same URL and differs only by method.
            request.Method = RequestMethod.POST;
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants/delivery-areas";

            var response = await base.RequestAsync
                        <PublishMerchantDeliveryAreasRequest, PublishAreaResponse>(request, cancellationToken);
            return response;
        }

        public async Task<DeleteMerchantDeliveryAreasResponse> DeleteMerchantDeliveryAreasAsync(DeleteMerchantDeliveryAreasRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // DELETE is set explicitly because it is the only thing distinguishing this call from
            // PublishMerchantDeliveryAreasAsync, which posts to the same URL.
            request.Method = RequestMethod.DELETE;
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/merchants/delivery-areas";

            var response = await base.RequestAsync
                        <DeleteMerchantDeliveryAreasRequest, DeleteMerchantDeliveryAreasResponse>(request, cancellationToken);
            return response;
        }

        #endregion Merchants

        #region Delivery Areas

        /// <summary>
        /// Async Method to Get delivery areas by Logistic Provider
        /// </summary>
        public async Task<GetDeliveryAreasByMerchantsResponse> GetDeliveryAreasByMerchantsAsync(GetDeliveryAreasByMerchantsRequest request, CancellationToken cancellationToken = default)
        {
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/delivery-areas";
            var response = await base.RequestAsync
                        <GetDeliveryAreasByMerchantsRequest, GetDeliveryAreasByMerchantsResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Async Method to Get delivery areas by Logistic Provider for regions (States or Cities)
        /// </summary>
        public async Task<GetDeliveryAreasForRegionsResponse> GetDeliveryAreasForRegionsAsync(GetDeliveryAreasForRegionsRequest request, CancellationToken cancellationToken = default)
        {
            request.ResourceUrl = $"{_settings.LogisticsApiAddress}/delivery-areas/regions";
            var response = await base.RequestAsync
                        <GetDeliveryAreasForRegionsRequest, GetDeliveryAreasForRegionsResponse>(request, cancellationToken);
            return response;
        }

        #endregion Delivery Areas
    }
}
