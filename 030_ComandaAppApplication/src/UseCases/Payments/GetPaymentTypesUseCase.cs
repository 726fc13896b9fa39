/*
 * Lists the payment types available when paying an order. The logged user and order id are first
 * passed to CheckOrderAndCashierOpen. Only after that call returns are the payment types loaded
 * and mapped to a response.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Payments.Interfaces;
using ComandaApp.Contracts.Responses.Payments;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Domain.Services.Payments.Interfaces;

namespace ComandaApp.Application.UseCases.Payments;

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

    public async Task<PaymentTypesResponse> PaymentTypes(int orderId)
    {
        var user = await _loggedUser.Get();
        // The check returns nothing that is used, so it can only stop the flow by throwing. The
        // order id plays no part in which types are returned.
        await _generalSystemsService.CheckOrderAndCashierOpen(user, orderId);
        // GetPaymentTypes takes no arguments, so the list is the same for every order that passes
        // the check.
        var payments = await _paymentService.GetPaymentTypes();

        return payments.ToResponse();
    }
}
