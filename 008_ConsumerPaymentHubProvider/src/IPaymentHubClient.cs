/*
 * Exposes the client's settings and one service object per area of the payment hub API, each
 * offering async request and response calls with optional cancellation.
 */
using Consumer.PaymentHub.Provider.Services;

namespace Consumer.PaymentHub.Provider
{
    public interface IPaymentHubClient
    {
        PaymentHubSettings Settings { get; }
        IIntegrationProviderCommissionService IntegrationProviderCommissions { get; }
        IIntegrationProviderService IntegrationProviders { get; }
        IMerchantService Merchants { get; }
        IMerchantWithdrawalService MerchantWithdrawals { get; }
        IPartnerService Partners { get; }
        IPaymentMethodService PaymentMethods { get; }
        IPaymentService Payments { get; }
        IUserService Users { get; }
    }
}
