/*
 * Requests Keeta's merchant authorization URL with an unauthenticated GET built from the
 * configured base URL, the app id and the given redirect. It returns the raw SendResult for
 * AuthKeetaService to parse.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.Keeta.Services.Merchant.Models;
using DeliveryIntegration.Service.Keeta.Utils;

namespace DeliveryIntegration.Service.Keeta.Services.Merchant;

public class ApiKeetaAuthService : KeetaApiBaseService, IApiKeetaAuthService
{
    private IWebRequestService srvRequest;
    private readonly IKeetaServiceSettings settings;

    public ApiKeetaAuthService(
        IWebRequestService srvRequest,
        IKeetaServiceSettings settings)
    {
        this.srvRequest = srvRequest;
        this.settings = settings;
    }

    public async Task<SendResult> GetAuthorizationUrlAsync(string redirectUri)
    {
        SendResult? sendResult = null;

        var url = settings.BaseUrl + "/oauth/authorization/url?clientId=" + settings.AppId + "&redirectUri=" + redirectUri;
        using (var request = new HttpRequestMessage(HttpMethod.Get, url))
        {
            sendResult = await srvRequest.SendAsync(request);
            // Records the request as a curl command in CurlContent after sending it, while the
            // message is still in scope.
            CurlContent = CurlUtils.ToCurlCommand(request);
        }

        return sendResult;
    }
}
