/*
 * Checks that both ids are positive, then deletes the payment for the logged-in user through the
 * payment service and returns its result.
 */
using ComandaApp.Application.Services.Payments;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Payments.Delete;

public class DeletePaymentUseCase : IDeletePaymentUseCase
{
    private readonly IPaymentService _paymentService;
    private readonly ILoggedUser _loggedUser;

    public DeletePaymentUseCase(IPaymentService paymentService, ILoggedUser loggedUser)
    {
        _paymentService = paymentService;
        _loggedUser = loggedUser;
    }

    public async Task<bool> Execute(int paymentId, int orderId)
    {
        // Zero or negative ids throw ArgumentException before the user is loaded. The payment id
        // is checked first, so its error is the one reported when both ids are invalid.
        if (paymentId <= 0)
            throw new ArgumentException(ResourceErrorMessages.PAYMENT_ID_REQUIRED);

        if (orderId <= 0)
            throw new ArgumentException(ResourceErrorMessages.ORDER_ID_REQUIRED);

        var loggedUser = await _loggedUser.Get();
        return await _paymentService.DeletePayment(paymentId, orderId, loggedUser);
    }
}
