/*
 * Requires the item's payment method id, value and origin identifier all to be greater than zero,
 * and zero or negative values fail with the matching resource message.
 */
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Payments.Create;

public class PaymentsValidator : AbstractValidator<PaymentItemRequest>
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
