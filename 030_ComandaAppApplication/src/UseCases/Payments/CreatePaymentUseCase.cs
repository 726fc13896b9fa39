/*
 * Validates a create-payment request, loads the logged-in user, maps the request to the service's
 * DTO and returns the service's boolean result.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.Services.Payments;
using ComandaApp.Application.UseCases.Payments.Create;
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Domain.Security.UserLogged;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Payments;

public class CreatePaymentUseCase : ICreatePaymentUseCase
{
    private readonly IPaymentService _paymentService;
    private readonly ILoggedUser _loggedUser;
    public CreatePaymentUseCase(IPaymentService paymentService, ILoggedUser loggedUser)
    {
        _paymentService = paymentService;
        _loggedUser = loggedUser;
    }
    public async Task<bool> Execute(CreatePaymentRequest request)
    {
        // ValidateAndThrowAsync throws a ValidationException when any rule fails, so an invalid
        // request never reaches the user lookup, the mapping or the payment service.
        await ValidateAsync(request);

        var loggedUser = await _loggedUser.Get();

        var requestDto = MappingToRequest.ToRequest(request);

        return  await _paymentService.CreatePayments(requestDto, loggedUser);
    }

    private static async Task ValidateAsync(CreatePaymentRequest request)
    {
        var validator = new CreatePaymentsValidator();
        await validator.ValidateAndThrowAsync(request);
    }
}
