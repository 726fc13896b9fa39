/*
 * Contract for authentication. It returns an access token string inside a SingleResponse, obtained
 * from stored credentials, from a user and password, or from a refresh token. It also clears
 * tokens or logs out with a description, validates tokens and responses, and saves or reads
 * ConsumerAuthSettings credentials.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Providers.Application.Models;
using Consumer.ServiceAbstractions.Services.Auth.AuthModels;
using Consumer.Services.All;
using Consumer.Utils.Extensions;
using CALVONO.Common;
using System.Threading.Tasks;

namespace Consumer.Services.Auth
{
    public interface IAuthService
    {
        Task<SingleResponse<string>> AuthAsync();
        Task<SingleResponse<string>> AuthAsync(string user, string password);
        /// <summary>
        /// Same as the user and password overload, with an extra integer code passed alongside
        /// them.
        /// </summary>
        Task<SingleResponse<string>> AuthAsync(string user, string password, int code);
        Task<SingleResponse<string>> AuthByRefreshTokenAsync();
        Task<SingleResponse<string>> GetRefreshedAccessTokenAsync();
        void ClearTokens(string description);
        void Logout(string description);
        bool ValidateAccessToken(string accessToken);
        void ValidateResponse(Response response);
        IExecutionResponse SaveCredentials(ConsumerAuthSettings settings);
        SingleResponse<ConsumerAuthSettings> GetCredentials();

    }

}
