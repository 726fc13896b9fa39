/*
 * Rejects a create-payment request unless its order id and total value are above zero. The payment
 * item goes through PaymentsValidator, so item errors appear in the same result.
 */
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Payments.Create;

public class CreatePaymentsValidator : AbstractValidator<CreatePaymentRequest>
{
    public CreatePaymentsValidator()
    {
        RuleFor(x => x.OrderId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.ORDER_ID_REQUIRED);

        RuleFor(x => x.TotalValue)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.TOTAL_VALUE_INVALID);

        RuleFor(x => x.PaymentItem)
            .SetValidator(new PaymentsValidator());
    }
}
