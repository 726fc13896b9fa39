/*
 * Finishes an order for the logged-in user. The request is validated first, then the user is
 * fetched, and both go to the finish service, whose rewards response is returned. The validator
 * requires a positive order id. Only when a document number is given does it also require a
 * document type and a number whose shape fits that type.
 */
using ComandaApp.Application.Services.Orders.FinishOrder;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders.Reward;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.Finish;

public class FinishOrderUseCase : IFinishOrderUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IFinishOrderService _finishOrder;

    public FinishOrderUseCase(ILoggedUser loggedUser, IFinishOrderService finishOrder)
    {
        _loggedUser = loggedUser;
        _finishOrder = finishOrder;
    }

    public async Task<RewardsOrderResponse> Execute(FinishOrderRequest request)
    {
        await ValidateAsync(request);

        var loggedUser = await _loggedUser.Get();

        return await _finishOrder.FinishOrder(request, loggedUser);
    }

    private static async Task ValidateAsync(FinishOrderRequest request)
    {
        var validator = new FinishOrderValidator();
        await validator.ValidateAndThrowAsync(request);
    }
}

public class FinishOrderValidator : AbstractValidator<FinishOrderRequest>
{
    public FinishOrderValidator()
    {
        RuleFor(x => x.OrderId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.ORDER_ID_REQUIRED);

        // A null or empty document number skips both rules inside, so a finish without a document
        // needs no type.
        When(x => !string.IsNullOrEmpty(x.DocumentNumber), () =>
        {
            RuleFor(x => x.DocumentNumber)
                .Must((request, documentNumber) => ValidateDocument(
                    (Domain.Enums.DocumentTypes?)request.DocumentType,
                    documentNumber))
                .WithMessage(ResourceErrorMessages.INVALID_DOCUMENT_FORMAT);

            // ValidateDocument returns true when the type is missing, so a number sent without a
            // type fails only this rule, with one message.
            RuleFor(x => x.DocumentType)
                .NotNull()
                .WithMessage(ResourceErrorMessages.DOCUMENT_TYPE_REQUIRED);
        });
    }

    /// <summary>
    /// Counts characters rather than checking a full format. CPF needs exactly 11 digits, so
    /// "123.456.789-09" passes. CNPJ needs 14 letters or digits, and ForeignId needs any non-blank
    /// text. Any other enum value fails.
    /// </summary>
    private static bool ValidateDocument(Domain.Enums.DocumentTypes? documentType, string documentNumber)
    {
        if (string.IsNullOrWhiteSpace(documentNumber) || !documentType.HasValue)
            return true;

        var numbersOnly = new string(documentNumber.Where(char.IsDigit).ToArray());
        var alphanumericOnly = new string(documentNumber.Where(char.IsLetterOrDigit).ToArray());

        return documentType.Value switch
        {
            Domain.Enums.DocumentTypes.Cpf => numbersOnly.Length == 11,
            Domain.Enums.DocumentTypes.Cnpj => alphanumericOnly.Length == 14,
            Domain.Enums.DocumentTypes.ForeignId => !string.IsNullOrWhiteSpace(documentNumber),
            _ => false
        };
    }
}
