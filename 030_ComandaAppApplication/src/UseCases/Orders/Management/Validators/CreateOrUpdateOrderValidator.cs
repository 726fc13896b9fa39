/*
 * Declares the rules for a create-or-update order request. Table number and people count must be
 * positive, and an observation is limited to 50 characters. At least one item is required, and
 * each item is checked by OrderItemValidator.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.Validators;

public class CreateOrUpdateOrderValidator : AbstractValidator<CreateOrUpdateOrderRequest>
{
    public CreateOrUpdateOrderValidator()
    {
        RuleFor(x => x.NumberTable)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.INVALID_TABLE_NUMBER);

        RuleFor(x => x.PeopleQuantity)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PEOPLE_QUANTITY_GREATER_THAN_ZERO);

        // Null or empty observations skip the length rule, so the observation is optional; a
        // 51-character one fails.
        When(x => !string.IsNullOrEmpty(x.Observation), () =>
        {
            RuleFor(x => x.Observation)
                .MaximumLength(50)
                .WithMessage(ResourceErrorMessages.OBSERVATION_MAX_50_CHARACTERS);
        });

        RuleFor(x => x.Items)
            .NotEmpty()
            .WithMessage(ResourceErrorMessages.ORDER_MIN_ONE_ITEM);

        // Per-item rules run only when the list has entries, so an empty list reports just the
        // minimum-one-item message.
        When(x => x.Items.Count > 0, () =>
        {
            RuleForEach(x => x.Items)
                .SetValidator(new OrderItemValidator());
        });

    }
}
