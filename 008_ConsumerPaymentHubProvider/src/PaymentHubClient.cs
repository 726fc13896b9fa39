/*
 * Bundles the PaymentHub API services behind one object. The constructor builds each service from
 * the same settings, HTTP client factory and logger, so they share one base address and one
 * logging category. Services built on BaseService keep this same settings instance and read
 * ApiAddress on every call, so changing it later redirects them. The static CreateClient overloads
 * give code without dependency injection a client wired to CustomHttpClientFactory and
 * CustomNullLogger.
 */
using Consumer.PaymentHub.Provider.Services;
using Consumer.Core.Providers.Customizations;
using System.Net.Http;
using Microsoft.Extensions.Logging;

namespace Consumer.PaymentHub.Provider
{
    public class PaymentHubClient : IPaymentHubClient
    {
        public PaymentHubSettings Settings { get; private set; }
        public IIntegrationProviderCommissionService IntegrationProviderCommissions { get; private set; }
        public IIntegrationProviderService IntegrationProviders { get; private set; }
        public IMerchantService Merchants { get; private set; }
        public IMerchantWithdrawalService MerchantWithdrawals { get; private set; }
        public IPartnerService Partners { get; private set; }
        public IPaymentMethodService PaymentMethods { get; private set; }
        public IPaymentService Payments { get; private set; }
        public IUserService Users { get; private set; }

        public PaymentHubClient(
            PaymentHubSettings settings,
            IHttpClientFactory clientFactory,
            ILogger<PaymentHubClient> logger
        )
        {
            Settings = settings;
            IntegrationProviders = new IntegrationProviderService(settings, clientFactory, logger);
            PaymentMethods = new PaymentMethodService(settings, clientFactory, logger);
            Payments = new PaymentService(settings, clientFactory, logger);
            Users = new UserService(settings, clientFactory, logger);
            MerchantWithdrawals = new MerchantWithdrawalService(settings, clientFactory, logger);
            IntegrationProviderCommissions = new IntegrationProviderCommissionService(settings, clientFactory, logger);
            Merchants = new MerchantService(settings, clientFactory, logger);
            Partners = new PartnerService(settings, clientFactory, logger);
        }

        public static IPaymentHubClient CreateClient(string apiUrl)
        {
            // The URL is used as is, so it should not end in '/': every resource path already
            // starts with one.
            return CreateClient(new PaymentHubSettings { ApiAddress = apiUrl });
        }

        public static IPaymentHubClient CreateClient(PaymentHubSettings settings)
        {
            return new PaymentHubClient(settings, new CustomHttpClientFactory(), new CustomNullLogger<PaymentHubClient>());
        }
    }
}
