/*
 * Returns the payment types, but only after the system validator has checked the given order and
 * cashier for the logged-in user.
 */
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Application.Services.Payments;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.Payments.Types;

public class GetPaymentTypesUseCase : IGetPaymentTypesUseCase
{
    private readonly IPaymentService _paymentService;
    private readonly ILoggedUser _loggedUser;
    private readonly ISystemValidatorService _generalSystemsService;
    public GetPaymentTypesUseCase(IPaymentService paymentService, ILoggedUser loggedUser, ISystemValidatorService generalSystemsService)
    {
        _paymentService = paymentService;
        _loggedUser = loggedUser;
        _generalSystemsService = generalSystemsService;
    }

    public async Task<PaymentTypesResponse> Execute(int orderId)
    {
        var loggedUser = await _loggedUser.Get();

        // The order id is used only by this check, since GetPaymentTypes takes no arguments. If
        // the check throws, no types are returned.
        await _generalSystemsService.CheckOrderAndCashierOpen(loggedUser, orderId);


        return await _paymentService.GetPaymentTypes();
    }
}
