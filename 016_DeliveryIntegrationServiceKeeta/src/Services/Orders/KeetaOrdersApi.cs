/*
 * Calls the provider's order endpoints for event polling, event acknowledgment, order details,
 * status changes and batch decryption. Each method first checks that KeetaFlyweight.OnlineSettings
 * is set and builds the URL from the injected settings' BaseUrl. It signs the URL plus any JSON
 * body with the shared AppSecret through SignatureUtils and adds the Bearer token and
 * X-App-Signature headers. It then hands the request to the web request service and returns its
 * SendResult as is. The signed body string is the exact one placed in the content, so the two must
 * stay in step.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Responses;
using DeliveryIntegration.Service.Keeta.Services.Orders.Models;
using DeliveryIntegration.Service.Keeta.Services.Provider;
using DeliveryIntegration.Service.Keeta.Utils;
using DeliveryIntegration.Service.OpenDelivery;
using DeliveryIntegration.Service.OpenDelivery.Models;
using DeliveryIntegration.Service.OpenDelivery.Models.Orders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta.Services.Orders;

public class KeetaOrdersApi : KeetaApiBaseService, IKeetaOrdersApi, IOpenDeliveryOrdersApi
{

    /// <summary>
    /// Sends each built request; its SendResult is what every method returns.
    /// </summary>
    private IWebRequestService srvRequest;
    /// <summary>
    /// Supplies BaseUrl, the prefix of every endpoint path below.
    /// </summary>
    private readonly IKeetaServiceSettings settings;

    /// <summary>
    /// Used by BatchDecrypt only. Non-ASCII text is written unescaped and null members are left
    /// out, while property names keep their declared casing.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, // Permite caracteres Unicode sem escape
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull // Ignora nulls
    };
    public KeetaOrdersApi(IWebRequestService srvRequest, IKeetaServiceSettings settings)
    {
        this.srvRequest = srvRequest;
        this.settings = settings;
    }

    public async Task<SendResult> GetEventsAsync(AuthContext authContext)
    {
        ValidarConfiguracoesOnline();

        var url = $"{this.settings.BaseUrl}/v1/events:polling";

        // No query map or body is passed, so the signed string is the URL alone.
        var signature = SignatureUtils.GenerateSignature(url, KeetaFlyweight.OnlineSettings.AppSecret);

        using var request = new HttpRequestMessage(HttpMethod.Get, url);

        request.Headers.Add("Authorization", "Bearer " + authContext.AuthorizationToken);
        request.Headers.Add("X-App-Signature", signature ?? "");
        // A null merchant list becomes an empty header value rather than a missing header.
        request.Headers.Add("x-polling-merchants", authContext.PollingMerchants ?? "");

        var resp = await srvRequest.SendAsync(request);

        return resp;
    }

    /// <summary>
    /// Confirma o recebimento do evento
    /// </summary>
    /// <param name="authContext"></param>
    /// <param name="newEvent"></param>
    /// <returns></returns>
    public async Task<SendResult> AcknowledgeEvent(AuthContext authContext, NewEventsResponse newEvent)
    {
        ValidarConfiguracoesOnline();
        var url = $"{this.settings.BaseUrl}/v1/events/acknowledgment";

        // The event's id, orderId and code become the acknowledgment's Id, OrderId and EventType.
        var eventAck = new EventAcknowledgment
        {
            Id = newEvent.id,
            OrderId = newEvent.orderId,
            EventType = newEvent.code
        };

        // The camel-case policy lowers the first letter of names not set explicitly; for example,
        // OrderId becomes orderId.
        var jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = false
        };

        // The single acknowledgment is sent inside a one-element JSON array.
        var jsonBody = JsonSerializer.Serialize(new List<EventAcknowledgment>() { eventAck }, jsonOptions);

        // The same jsonBody string is signed here and placed in the content below, so the
        // signature covers exactly the bytes sent.
        var signature = SignatureUtils.GenerateSignature(url, null, jsonBody, KeetaFlyweight.OnlineSettings.AppSecret);

        using var request = new HttpRequestMessage(HttpMethod.Post, url);

        request.Headers.Add("Authorization", "Bearer " + authContext.AuthorizationToken);
        request.Headers.Add("X-App-Signature", signature ?? "");
        request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

        var resp = await srvRequest.SendAsync(request);

        return resp;
    }

    public async Task<SendResult> DeliveryDetailsAsync(AuthContext authContext, string orderId)
    {
        ValidarConfiguracoesOnline();
        // orderId is inserted into the path as given; for example, order 123 gives
        // BaseUrl/v1/orders/123.
        var url = $"{this.settings.BaseUrl}/v1/orders/{orderId}";

        var signature = SignatureUtils.GenerateSignature(url, KeetaFlyweight.OnlineSettings.AppSecret);

        using var request = new HttpRequestMessage(HttpMethod.Get, url);

        request.Headers.Add("Authorization", "Bearer " + authContext.AuthorizationToken);
        request.Headers.Add("X-App-Signature", signature ?? "");

        var resp = await srvRequest.SendAsync(request);

        return resp;

    }

    public async Task<SendResult> ChangeOrderStatusAsync(AuthContext authContext, string orderId, ChangeStatusParam param)
    {
        ValidarConfiguracoesOnline();

        SendResult resp = null;

        // param.Url supplies the action segment; orderId 123 with Url confirm gives
        // BaseUrl/v1/orders/123/confirm.
        var url = $"{this.settings.BaseUrl}/v1/orders/{orderId}/{param.Url}";

        string jsonBody = null;
        // Only a cancellation request carries a body, the serialized ActionRequest; every other
        // status posts with no content.
        if (param.Status == StatusOrderIntegration.RequestCancellation)
        {
            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                WriteIndented = false
            };

            jsonBody = JsonSerializer.Serialize(param.ActionRequest, jsonOptions);
        }

        // For statuses other than cancellation, jsonBody stays null, so the signature covers only
        // the URL.
        var signature = SignatureUtils.GenerateSignature(url, null, jsonBody, KeetaFlyweight.OnlineSettings.AppSecret);

        using var request = new HttpRequestMessage(HttpMethod.Post, url);

        request.Headers.Add("Authorization", "Bearer " + authContext.AuthorizationToken);
        request.Headers.Add("X-App-Signature", signature ?? "");
        // The same check as above keeps the content in line with what was signed: a body is
        // attached only when it was part of the signature.
        if (param.Status == StatusOrderIntegration.RequestCancellation)
        {
            request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
        }

        resp = await srvRequest.SendAsync(request);

        return resp;
    }


    public async Task<SendResult> BatchDecrypt(AuthContext authContext, List<string> cipherTexts)
    {
        ValidarConfiguracoesOnline();
        var url = $"{this.settings.BaseUrl}/v1/batchDecrypt";

        // More than 50 ciphertexts throw before any request is built or sent; exactly 50, or an
        // empty list, pass.
        if (cipherTexts.Count > 50)
        {
            throw new ArgumentException("O número máximo de itens para descriptografia é 50");
        }

        // Builds the wire shape: for ["a","b"] the JSON is
        // {"cipherTexts":[{"cipherText":"a"},{"cipherText":"b"}]}.
        var bodyCipherTexts = new { cipherTexts = cipherTexts.Select(cipherText => new { cipherText }).ToArray() };

        var jsonBody = JsonSerializer.Serialize(bodyCipherTexts, _jsonOptions);

        // Signs the URL together with that exact JSON text, joined as URL&body.
        var signature = SignatureUtils.GenerateSignature(url, null, jsonBody, KeetaFlyweight.OnlineSettings.AppSecret);

        using var request = new HttpRequestMessage(HttpMethod.Post, url);

        request.Headers.Add("Authorization", "Bearer " + authContext.AuthorizationToken);
        request.Headers.Add("X-App-Signature", signature ?? "");
        request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

        var resp = await srvRequest.SendAsync(request);

        return resp;
    }


}
