/*
 * Array response whose items are IntegrationProviderConfiguration entries, collected through
 * ListResponse.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class GetUserProviderConfigurationsResponse : ListResponse<IntegrationProviderConfiguration>
    {
    }
}
