/*
 * Declares integration provider operations: fetching one provider or all of them, connecting one,
 * and two authentication calls, an external authentication and its validation. Each method pairs a
 * dedicated request type with its own response type and takes an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Consumer.PaymentHub.Provider.Models.Responses;
using Consumer.PaymentHub.Provider.Models.Requests;

namespace Consumer.PaymentHub.Provider.Services
{
    public interface IIntegrationProviderService
    {
        Task<IntegrationProviderResponse> GetAsync(GetIntegrationProviderRequest request, CancellationToken cancellationToken = default);
        Task<GetAllIntegrationProviderResponse> GetAllAsync(GetAllIntegrationProviderRequest request, CancellationToken cancellationToken = default);
        Task<ConnectIntegrationProviderResponse> ConnectAsync(ConnectIntegrationProviderRequest request, CancellationToken cancellationToken = default);
        Task<ExternalAuthenticationIntegrationProviderResponse> ExternalAuthenticationAsync(ExternalAuthenticationIntegrationProviderRequest request, CancellationToken cancellationToken = default);
        Task<ValidateAuthenticationIntegrationProviderResponse> ValidateAuthenticationAsync(ValidateAuthenticationIntegrationProviderRequest request, CancellationToken cancellationToken = default);
    }
}
