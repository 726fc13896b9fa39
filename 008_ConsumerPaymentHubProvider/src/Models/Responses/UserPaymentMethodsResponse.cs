/*
 * A ListResponse of PaymentMethod, returned by PaymentMethodService.GetByUserAsync, that adds no
 * members.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class UserPaymentMethodsResponse : ListResponse<PaymentMethod>
    {
    }
}
