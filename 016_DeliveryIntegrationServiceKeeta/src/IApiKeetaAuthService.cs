/*
 * Raw call for the Keeta authorization URL that returns a SendResult, with switchable logging and
 * a CurlContent text that callers can log.
 */
using Consumer.CommonObjects.Logging;
using DeliveryIntegration.Domain.Models;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IApiKeetaAuthService
    {
        bool WriteLog { get; set; }

        ILogger? Logger { get; set; }

        string CurlContent { get; }

        Task<SendResult> GetAuthorizationUrlAsync(string redirectUri);
    }
}
