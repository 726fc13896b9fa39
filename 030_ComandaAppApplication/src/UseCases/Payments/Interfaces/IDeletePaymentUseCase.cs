/*
 * Contract that deletes a payment by payment id and order id and returns a boolean.
 */
namespace ComandaApp.Application.UseCases.Payments.Interfaces
{
    public interface IDeletePaymentUseCase
    {
        Task<bool> DeletePayment(int paymentId, int orderId);
    }
}
