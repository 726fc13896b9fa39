/*
 * Sends signed, bearer-authenticated requests to Keeta merchant endpoints and returns the raw
 * SendResult. Each method first validates the online settings. It then signs the base URL and
 * parameters with the app secret from KeetaFlyweight.OnlineSettings, sends the signature in
 * X-App-Signature, and puts the parameters in the query string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.Keeta.Services.Merchant.Models;
using DeliveryIntegration.Service.Keeta.Utils;

namespace DeliveryIntegration.Service.Keeta.Services.Merchant;

public class ApiKeetaMerchantService : KeetaApiBaseService, IApiKeetaMerchantService
{
    private IWebRequestService srvRequest;
    private readonly IKeetaServiceSettings settings;

    public ApiKeetaMerchantService(
        IWebRequestService srvRequest,
        IKeetaServiceSettings settings)
    {
        this.srvRequest = srvRequest;
        this.settings = settings;
    }


    /// <summary>
    /// Requests page 1 with a page size of 10 for the given authorization id.
    /// </summary>
    public async Task<SendResult> GetAuthorizedMerchantStoresAsync(string accessToken, string authId)
    {
        SendResult? sendResult = null;

        ValidarConfiguracoesOnline();

        var url = settings.BaseUrl + "/oauth/authorized/" + authId + "/merchantInfo";
        var parameters = new Dictionary<string, object>()
        {
            { "pageNum", 1 },
            { "pageSize", 10 }
        };

        // Signed from url and the parameters separately, not from newurl with its query string
        // appended.
        var signature = SignatureUtils.GenerateSignature(url, parameters, KeetaFlyweight.OnlineSettings.AppSecret);
        var queryStr = UrlUtils.GetQueryString(parameters);
        var newurl = url + queryStr;

        using (var request = new HttpRequestMessage(HttpMethod.Get, newurl))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            request.Headers.Add("X-App-Signature", signature);

            sendResult = await srvRequest.SendAsync(request);
        }

        return sendResult;
    }

	public async Task<SendResult> PutMerchantOnboardingAsync(string accessToken, string merchantId, MerchantOnboarding requestData)
    {
        SendResult? sendResult = null;

        ValidarConfiguracoesOnline();

        var url = settings.BaseUrl + "/v1/merchantOnboarding";
        var parameters = new Dictionary<string, object>()
        {
            { "merchantId", merchantId }
        };

        var queryStr = UrlUtils.GetQueryString(parameters);
        var newurl = url + queryStr;

		using (var request = new HttpRequestMessage(HttpMethod.Put, newurl))
		{
			// The body is serialized once, and that exact string is both signed and sent, so the
			// signature matches the content Keeta receives.
			var requestBody = JsonSerializer.Serialize(requestData, _jsonOptions);
			var signature = SignatureUtils.GenerateSignature(url, parameters, requestBody, KeetaFlyweight.OnlineSettings.AppSecret);
			request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			request.Headers.Add("X-App-Signature", signature);
			request.Content = new StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");

            sendResult = await srvRequest.SendAsync(request);
		}

        return sendResult;
    }

    /// <summary>
    /// Null properties are left out of the body, which also keeps them out of the signed text.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions()
    {
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };
}
