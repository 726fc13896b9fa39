/*
 * A ListResponse of IntegrationProviderResponse items that adds no members of its own.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class GetAllIntegrationProviderResponse : ListResponse<IntegrationProviderResponse>
    {
    }
}
