/*
 * Declares user operations: searching, fetching, saving, checking credentials and reading a user's
 * provider configurations. SaveAsync returns a UserResponse, the same shape the two lookups give.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IUserService
    {
        Task<SearchUsersResponse> SearchAsync(SearchUsersRequest request, CancellationToken cancellationToken = default);
        Task<UserResponse> GetByIdAsync(GetUserRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Shares GetUserRequest with GetByIdAsync, so one request type serves both the id lookup
        /// and the external id lookup.
        /// </summary>
        Task<UserResponse> GetByExternalIdAsync(GetUserRequest request, CancellationToken cancellationToken = default);
        Task<UserResponse> SaveAsync(SaveUserRequest request, CancellationToken cancellationToken = default);
        Task<CheckUserCredentialsResponse> CheckCredentialsAsync(CheckUserCredentialsRequest request, CancellationToken cancellationToken = default);
        Task<GetUserProviderConfigurationsResponse> GetProviderConfigurationsAsync(GetUserProviderConfigurationsRequest request, CancellationToken cancellationToken = default);
    }
}
