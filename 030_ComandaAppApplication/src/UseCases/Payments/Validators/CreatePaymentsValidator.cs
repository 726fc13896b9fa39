/*
 * Declares the rules for a payment request: a positive order id and total value, with the single
 * payment item checked by PaymentsValidator.
 */
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Payments.Validators;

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

        // PaymentItem is one nested object, not a list, so the nested rules apply once.
        RuleFor(x => x.PaymentItem)
            .SetValidator(new PaymentsValidator());
    }
}
