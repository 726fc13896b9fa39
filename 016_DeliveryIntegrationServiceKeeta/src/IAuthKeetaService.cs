/*
 * Keeta authentication built on IAuthenticationService. It adds the authorization URL and commands
 * to clear or save authorization data, each reported through Consumer response types.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Interfaces.Services;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IAuthKeetaService : IAuthenticationService
    {
        Task<SingleResponse<string>> GetAuthorizationUrlAsync(string redirectUrl);

        IExecutionResponse ClearAuthentication();

        IExecutionResponse SaveAuthorizationData(string url);
    }
}
