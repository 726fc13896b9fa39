/*
 * Talks to the polling API for merchants, orders and the polling cycle. Every method first
 * requires HasAuthentication, throwing UnauthorizedAccessException otherwise. It then sets a
 * ResourceUrl from PollingApiAddress, with a fixed path or a MerchantId segment, and returns what
 * the inherited RequestAsync yields, untouched. No method here sets the HTTP method, so it comes
 * from each request object.
 */
using MeldaNia.Provider.Models.Polling;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Consumer.Providers.Application.Services;
using System.Net.Http;

namespace MeldaNia.Provider.Services
{
    public class PollingService :  BaseService, IPollingService
    {
        /// <summary>
        /// Only PollingApiAddress is read, and it is used unchanged as the URL prefix. A trailing
        /// slash on it would therefore produce a double slash before every path.
        /// </summary>
        private readonly MeldaNiaSettings _settings;

        public PollingService(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger logger, Action<IBaseService> initOptions = null) :
            base(clientFactory, logger, initOptions)
        {
            _settings = settings;
        }

        #region Merchants

        public async Task<MerchantResponse> GetMyMerchantAsync(GetMyMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // Unlike GetMerchantAsync, no id is placed in the path, so the URL alone does not name
            // a merchant.
            request.ResourceUrl = $"{_settings.PollingApiAddress}/merchants";

            var response = await base.RequestAsync
                        <GetMyMerchantRequest, MerchantResponse>(request, cancellationToken);
            return response;
        }

        public async Task<MerchantResponse> GetMerchantAsync(GetMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // MerchantId "42" gives .../merchants/42. A null id gives .../merchants/, which is the
            // GetMyMerchantAsync path plus a trailing slash.
            request.ResourceUrl = $"{_settings.PollingApiAddress}/merchants/{request.MerchantId}";

            var response = await base.RequestAsync
                        <GetMerchantRequest, MerchantResponse>(request, cancellationToken);
            return response;
        }

        public async Task<MerchantStatusResponse> GetMerchantStatusAsync(MerchantStatusRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.PollingApiAddress}/merchants/{request.MerchantId}/status";

            var response = await base.RequestAsync
                         <MerchantStatusRequest, MerchantStatusResponse>(request, cancellationToken);
            return response;
        }

        public async Task<MerchantResponse> PublishMerchantAsync(PublishMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();

            request.ResourceUrl = $"{_settings.PollingApiAddress}/merchants/publish";

            var response = await base.RequestAsync
                        <PublishMerchantRequest, MerchantResponse>(request, cancellationToken);
            return response;
        }

        /// <summary>
        /// The return type is written out in full because this file does not import
        /// Consumer.Providers.Application.Models. Callers receive only what that base Response type
        /// exposes.
        /// </summary>
        public async Task<Consumer.Providers.Application.Models.Response> PublishMerchantOpeningHoursAsync(PublishMerchantOpeningHoursRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // The merchant id sits in the middle of the path, before /publish/opening-hours,
            // unlike PublishMerchantAsync, whose fixed /merchants/publish path names no merchant.
            request.ResourceUrl = $"{_settings.PollingApiAddress}/merchants/{request.MerchantId}/publish/opening-hours";

            var response = await base.RequestAsync
                         <PublishMerchantOpeningHoursRequest, Consumer.Providers.Application.Models.Response>(request, cancellationToken);
            return response;
        }



        #endregion Merchants

        #region Orders

        public async Task<OrderResponse> PublishOrderAsync(PublishOrderRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.PollingApiAddress}/orders/publish";

            var response = await base.RequestAsync
                         <PublishOrderRequest, OrderResponse>(request, cancellationToken);
            return response;
        }

        #endregion Orders

        #region Polling

        public async Task<SendPollingMerchantResponse> PollingAsync(SendPollingMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            // This class keeps no state between PollingAsync and PollingAckAsync, so any order
            // between the /polling and /polling/ack calls is up to the caller.
            request.ResourceUrl = $"{_settings.PollingApiAddress}/polling";

            var response = await base.RequestAsync
                        <SendPollingMerchantRequest, SendPollingMerchantResponse>(request, cancellationToken);
            return response;
        }

        public async Task<SendPollingAckMerchantResponse> PollingAckAsync(SendPollingAckMerchantRequest request, CancellationToken cancellationToken = default)
        {
            if (!request.HasAuthentication())
                throw new UnauthorizedAccessException();
            request.ResourceUrl = $"{_settings.PollingApiAddress}/polling/ack";

            var response = await base.RequestAsync
                         <SendPollingAckMerchantRequest, SendPollingAckMerchantResponse>(request, cancellationToken);
            return response;
        }

        #endregion Polling
    }
}
