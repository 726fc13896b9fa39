/*
 * FluentValidation rules for a flavor request and its complement flavors. Product and
 * product-detail ids must be positive. Quantities are fractions greater than 0 and at most 1. The
 * free observation is checked only when it is non-empty.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;

public class CustomFlavorValidator : AbstractValidator<FlavorRequest>
{
    public CustomFlavorValidator()
    {
        RuleFor(x => x.ProductId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.FLAVOR_PRODUCT_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.FLAVOR_PRODUCT_DETAIL_ID_REQUIRED);

        // Quantity is a fraction of the item, not a count: 0.5 and 1 pass, while 0 and 1.5 fail. A
        // value can break only one of the two bounds, so at most one of these messages is
        // reported.
        RuleFor(x => x.Quantity)
            .GreaterThan(decimal.Zero)
            .WithMessage(ResourceErrorMessages.FLAVOR_QUANTITY_MUST_BE_GREATER_THAN_ZERO)
            .LessThanOrEqualTo(decimal.One)
            .WithMessage(ResourceErrorMessages.FLAVOR_QUANTITY_MUST_BE_LESS_THAN_OR_EQUAL_TO_1);

        // Empty observations skip the check. Any non-empty text over 250 characters fails, even if
        // it is only spaces.
        When(x => !string.IsNullOrEmpty(x.FreeObservation), () =>
        {
            RuleFor(x => x.FreeObservation)
                .MaximumLength(250)
                .WithMessage(ResourceErrorMessages.FREE_OBSERVATION_MAX_250_CHARACTERS);
        });

        // Each complement is checked with ComplementFlavorValidator. An empty list adds no rules.
        When(x => x.ComplementFlavors.Count > 0, () =>
        {
            RuleForEach(x => x.ComplementFlavors)
                .SetValidator(new ComplementFlavorValidator());
        });
    }
}


/// <summary>
/// Applies the same id and fraction-quantity rules to each complement of a flavor, with
/// complement-specific messages. Complements have no observation rule.
/// </summary>
public class ComplementFlavorValidator : AbstractValidator<ComplementCommonRequest>
{
    public ComplementFlavorValidator()
    {
        RuleFor(x => x.ProductId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.FLAVOR_COMPLEMENT_PRODUCT_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.FLAVOR_COMPLEMENT_PRODUCT_DETAIL_ID_REQUIRED);

        RuleFor(x => x.Quantity)
            .GreaterThan(decimal.Zero)
            .WithMessage(ResourceErrorMessages.FLAVOR_COMPLEMENT_QUANTITY_GREATER_THAN_ZERO)
            .LessThanOrEqualTo(decimal.One)
            .WithMessage(ResourceErrorMessages.FLAVOR_COMPLEMENT_QUANTITY_LESS_THAN_OR_EQUAL_TO_1);
    }
}
