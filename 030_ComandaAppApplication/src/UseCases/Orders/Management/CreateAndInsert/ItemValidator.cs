/*
 * Validates one order item request with FluentValidation. A zero ProductId marks a customized
 * item, which must carry custom flavors or combo items, so several rules switch on it.
 * Complements, child items and custom flavors are each checked element by element by their own
 * validators. Custom flavors must also include the principal flavor, and their fractions must add
 * up to one whole item.
 */
using ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using ComandaApp.Domain.Enums;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;

public class ItemValidator : AbstractValidator<OrderItemRequest>
{
    public ItemValidator()
    {
        // Zero passes here because the rules below treat a zero ProductId as a customized item.
        RuleFor(x => x.ProductId)
            .GreaterThanOrEqualTo(0)
            .WithMessage(ResourceErrorMessages.PRODUCT_ID_INVALID);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PRODUCT_DETAIL_ID_REQUIRED);

        // A catalog product needs a positive quantity, while a customized item may have a quantity
        // of zero.
        When(_ => _.ProductId > 0, () =>
        {
            RuleFor(x => x.Quantity)
                .GreaterThan(0)
                .WithMessage(ResourceErrorMessages.ITEM_QUANTITY_MUST_BE_INTEGER_OR_DECIMAL);
        });

        When(_ => _.ProductId == 0, () =>
        {
            RuleFor(x => x.Quantity)
                .GreaterThanOrEqualTo(0)
                .WithMessage(ResourceErrorMessages.ITEM_QUANTITY_CANNOT_BE_NEGATIVE);
        });

        // Null or empty observations skip the length check; a 251-character note fails.
        When(_ => !string.IsNullOrEmpty(_.FreeObservation), () =>
        {
            RuleFor(x => x.FreeObservation)
                .MaximumLength(250)
                .WithMessage(ResourceErrorMessages.FREE_OBSERVATION_MAX_250_CHARACTERS);
        });

        When(_ => _.ProductTypeId == (int)ProductTypes.Combo, () =>
        {
            RuleFor(x => x)
                .Must(HaveComboItemsWhenIsCombo)
                .WithMessage(ResourceErrorMessages.COMBO_MUST_HAVE_AT_LEAST_ONE_ITEM);
        });

        When(_ => _.ProductId == 0, () =>
        {
            RuleFor(x => x)
                .Must(HaveCustomFlavorsWhenProductIdIsZero)
                .WithMessage(ResourceErrorMessages.PRODUCT_ID_ZERO_ONLY_FOR_CUSTOMIZED);
        });

        When(x => x.Complements.Count > 0, () =>
        {
            RuleForEach(x => x.Complements)
                .SetValidator(new OrderComplementValidator());
        });

        When(x => x.ChildItems.Count > 0, () =>
        {
            RuleForEach(x => x.ChildItems)
                .SetValidator(new OrderChildItemValidator());
        });

        When(x => x.CustomFlavors.Count > 0, () =>
        {
            RuleForEach(x => x.CustomFlavors)
                .SetValidator(new CustomFlavorValidator());
        });

        // The principal flavor is the one whose ProductDetailId matches the item's own: an item
        // with detail 7 needs a flavor with detail 7.
        When(x => x.CustomFlavors.Count > 0, () =>
        {
            RuleFor(x => x)
                .Must(HavePrincipalFlavor)
                .WithMessage(ResourceErrorMessages.CUSTOMIZED_PIZZA_MUST_HAVE_PRINCIPAL_FLAVOR);
        });

        When(x => x.CustomFlavors.Count > 0, () =>
        {
            RuleFor(x => x.CustomFlavors)
                .Must(HaveValidFractionSum)
                .WithMessage(ResourceErrorMessages.FLAVORS_FRACTION_SUM_MUST_BE_1);
        });

        When(x => x.ProductId == 0, () =>
        {
            RuleFor(x => x)
                .Must(HaveCustomFlavorsWhenProductIdIsZero)
                .WithMessage(ResourceErrorMessages.PRODUCT_ID_ZERO_ONLY_FOR_CUSTOMIZED_PIZZA);
        });
    }

    private static bool HaveComboItemsWhenIsCombo(OrderItemRequest item)
    {
        if (item.ProductTypeId != (int)ProductTypes.Combo) return true;
        return item.ComboItems != null && item.ComboItems.Count > 0;
    }

    /// <summary>
    /// Any positive ProductId passes; otherwise at least one custom flavor or combo item is needed,
    /// with null lists counted as empty.
    /// </summary>
    private static bool HaveCustomFlavorsWhenProductIdIsZero(OrderItemRequest item)
    {
        if (item.ProductId > 0) return true;
        return item.CustomFlavors != null && item.CustomFlavors.Count > 0
            || item.ComboItems != null && item.ComboItems.Count > 0;
    }

    private static bool HavePrincipalFlavor(OrderItemRequest item)
    {
        // Busca pelo ProductDetailId que é o ID do sabor principal atual
        return item.CustomFlavors.Any(f => f.ProductDetailId == item.ProductDetailId);
    }

    /// <summary>
    /// Flavor quantities are fractions of one item and must sum to 1 within 0.01: 0.5 + 0.5 passes,
    /// three thirds of 0.33 give 0.99 and pass, and 0.5 + 0.4 gives 0.9 and fails.
    /// </summary>
    private static bool HaveValidFractionSum(List<FlavorRequest> flavors)
    {
        if (flavors.Count == 0) return true;
        return Math.Abs(flavors.Sum(f => f.Quantity) - 1.0m) <= 0.01m;
    }
}
