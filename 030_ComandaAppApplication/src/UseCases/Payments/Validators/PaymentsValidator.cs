/*
 * Checks one payment item, requiring payment method id, value and origin identifier to each be
 * greater than zero, each with its own message. It runs as the nested validator inside
 * CreatePaymentsValidator, so a 0 in any of them fails the whole payment request.
 */
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Payments.Validators;

public class PaymentsValidator : AbstractValidator<PaymentItem>
{

    public PaymentsValidator()
    {
        RuleFor(x => x.PaymentMethodId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PAYMENT_ID_REQUIRED);

        RuleFor(x => x.Value)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PAYMENT_VALUE_REQUIRED);

        RuleFor(x => x.OriginIdentifier)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PAYMENT_OIRIGIN_REQUIRED);
    }
}
