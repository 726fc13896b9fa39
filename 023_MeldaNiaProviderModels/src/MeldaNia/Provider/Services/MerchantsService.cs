/*
 * Reads and updates merchant and customer data on the Merchants API. Every method first requires
 * HasAuthentication and throws UnauthorizedAccessException otherwise. It then writes a ResourceUrl
 * built from MerchantsApiAddress and ids taken from the request, and returns whatever the
 * inherited RequestAsync produces. Only AddOrUpdateCustomerAddressAsync chooses the HTTP method
 * itself, switching between PUT and POST on whether an address id is present; the others send with
 * the method the request already has. The two GetAsync overloads share a response type, but one
 * puts the merchant id in the path while the other uses the bare /merchants path.
 */
using MeldaNia.Provider.Models.Merchants;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using System.Net.Http;
using Consumer.Providers.Application.Services;

namespace MeldaNia.Provider.Services
{
    public class MerchantsService :  BaseService, IMerchantsService
    {
        /// <summary>
        /// Only MerchantsApiAddress is read from these settings, once per call, as the URL prefix.
        /// </summary>
        private readonly MeldaNiaSettings _settings;

        public MerchantsService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null) :
                base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        #region Merchants

        /// <summary>
        /// Async Method to get a merchant for edition data
        /// </summary>
        public async Task<GetMerchantResponse> GetAsync(GetMerchantRequest request, CancellationToken cancellationToken = default)
        {
            // Authentication is checked before anything else, so a rejected request is never
            // modified or sent.
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // The id goes into the path as-is. MerchantId "7" yields /merchants/7, while a null id
            // yields /merchants/ with a trailing slash.
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants/{request.MerchantId}";
            var response = await base.RequestAsync
                        <GetMerchantRequest, GetMerchantResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// Async Method to get a merchant for edition data
        /// </summary>
        public async Task<GetMerchantResponse> GetAsync(GetMerchantByUrlRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // Unlike the other overload, no id goes into the path, so the merchant must be
            // identified by the request's other fields.
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants";
            var response = await base.RequestAsync
                        <GetMerchantByUrlRequest, GetMerchantResponse>(request, cancellationToken);
            return response;
        }
        #endregion Merchants

        #region Delivery

        /// <summary>
        /// Async Method to get list of configurations of types of delivery
        /// </summary>
        public async Task<GetMerchantDeliveryResponse> GetDeliveryAsync(GetMerchantDeliveryRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants/{request.MerchantId}/delivery";

            var response = await base.RequestAsync
                        <GetMerchantDeliveryRequest, GetMerchantDeliveryResponse>(request, cancellationToken);
            return response;
        }
        #endregion Delivery

        #region Payment Method

        /// <summary>
        /// Async Method to get list of payment methods of the merchant
        /// </summary>
        public async Task<GetMerchantPaymentMethodsResponse> GetPaymentMethodsAsync(GetMerchantPaymentMethodsRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants/{request.MerchantId}/payment-methods";

            var response = await base.RequestAsync
                        <GetMerchantPaymentMethodsRequest, GetMerchantPaymentMethodsResponse>(request, cancellationToken);
            return response;
        }
        #endregion Payment Method

        #region Schedules

        /// <summary>
        /// Async Method to get list of business hours
        /// </summary>
        public async Task<GetMerchantSchedulesResponse> GetSchedulesAsync(GetMerchantSchedulesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants/{request.MerchantId}/schedules";
            var response = await base.RequestAsync
                        <GetMerchantSchedulesRequest, GetMerchantSchedulesResponse>(request, cancellationToken);
            return response;
        }

        public async Task<ValidateMerchantScheduleResponse> ValidateScheduleAsync(ValidateMerchantScheduleRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // Validation is a sub-path of the same schedules URL used by GetSchedulesAsync, with
            // the merchant again taken from request.MerchantId.
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants/{request.MerchantId}/schedules/validate";
            var response = await base.RequestAsync
                        <ValidateMerchantScheduleRequest, ValidateMerchantScheduleResponse>(request, cancellationToken);
            return response;
        }

        #endregion Schedules

        #region Customer

        public async Task<GetMerchantCustomerResponse> GetCustomerAsync(GetMerchantCustomerRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // The path is keyed by CustomerId alone, with no merchant id, even though it is built
            // on the Merchants API address.
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/customers/{request.CustomerId}";
            var response = await base.RequestAsync
                        <GetMerchantCustomerRequest, GetMerchantCustomerResponse>(request, cancellationToken);
            return response;
        }

        public async Task<MerchantCustomerAddressResponse> AddOrUpdateCustomerAddressAsync(AddOrUpdateCustomerAddressRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // HasAddressId decides between create and update. With CustomerId "5" and AddressId
            // "9" the call is PUT .../customers/5/addresses/9; without an address id it is POST
            // .../customers/5/addresses. Method is overwritten in both branches, so any method set
            // on the request beforehand is ignored.
            if (request.HasAddressId())
            {
                request.Method = RequestMethod.PUT;
                request.ResourceUrl = $"{_settings.MerchantsApiAddress}/customers/{request.CustomerId}/addresses/{request.AddressId}";
            }
            else
            {
                request.Method = RequestMethod.POST;
                request.ResourceUrl = $"{_settings.MerchantsApiAddress}/customers/{request.CustomerId}/addresses";
            }

            var response = await base.RequestAsync
                        <AddOrUpdateCustomerAddressRequest, MerchantCustomerAddressResponse>(request, cancellationToken);
            return response;
        }

        #endregion Customer

        #region Images

        public async Task<PublishMerchantImagesResponse> PublishImagesAsync(PublishMerchantImagesRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            // The path names no merchant, so which merchant the images belong to is carried, if at
            // all, by the request itself.
            request.ResourceUrl = $"{_settings.MerchantsApiAddress}/merchants/images";

            var response = await base.RequestAsync
                        <PublishMerchantImagesRequest, PublishMerchantImagesResponse>(request, cancellationToken);
            return response;
        }

        #endregion Images
    }
}
