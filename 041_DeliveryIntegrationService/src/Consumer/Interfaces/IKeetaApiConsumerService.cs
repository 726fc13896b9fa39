using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Service.Consumer.Models.Keeta.Auth;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Consumer.Interfaces
{
    /// <summary>
    /// Chamadas da Keeta feitas pela API do Consumer, que guarda o segredo do aplicativo. Falhas
    /// voltam na resposta, com ConsumerApiException quando a API respondeu com erro.
    /// </summary>
    public interface IKeetaApiConsumerService
    {
        string GetAuthorizationRedirectUrl();
        Task<SingleResponse<KeetaToken>> GetAccessTokenAsync(string tokenConsumer, string clientIdGestor, KeetaAuthorizationTokenSettings settings);
        Task<SingleResponse<KeetaToken>> GetRefreshTokenAsync(string tokenConsumer, string clientIdGestor, KeetaRefreshTokenSettings settings);
        Task<SingleResponse<string>> GetAppInfoAsync(string tokenConsumer);
    }
}
