/*
 * Defines three FluentValidation validators for order items. The item validator checks positive
 * ids, a name, a quantity from 1 to 99 and an observation of at most 200 characters. It applies
 * the complement and child-item validators to each entry of those lists. A complement needs a
 * positive OptionId only when its QuestionId is positive; otherwise a null option is accepted.
 * Child items require positive question, option and detail ids.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.Validators;

public class OrderItemValidator : AbstractValidator<OrderItemRequest>
{
    public OrderItemValidator()
    {
        RuleFor(x => x.ProductId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PRODUCT_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.PRODUCT_DETAIL_ID_REQUIRED);

        RuleFor(x => x.ProductName)
            .NotEmpty()
            .WithMessage(ResourceErrorMessages.PRODUCT_NAME_REQUIRED);

        RuleFor(x => x.Quantity)
            .InclusiveBetween(1, 99)
            .WithMessage(ResourceErrorMessages.QUANTITY_BETWEEN_1_AND_99);

        // The When guard skips the length check for a null or empty observation, so only texts
        // with content are limited to 200 characters.
        RuleFor(x => x.FreeObservation)
            .MaximumLength(200)
            .WithMessage(ResourceErrorMessages.FREE_OBSERVATION_MAX_200_CHARACTERS)
            .When(x => !string.IsNullOrEmpty(x.FreeObservation));

        // Each complement goes through OrderComplementValidator, and the rule is skipped when the
        // list is empty.
        RuleForEach(x => x.Complements)
            .SetValidator(new OrderComplementValidator())
            .When(x => x.Complements.Count > 0);

        // Each child item goes through OrderChildItemValidator, and the rule is skipped when the
        // list is empty.
        RuleForEach(x => x.ChildItems)
            .SetValidator(new OrderChildItemValidator())
            .When(x => x.ChildItems.Count > 0);
    }
}

public class OrderComplementValidator : AbstractValidator<OrderComplementRequest>
{
    public OrderComplementValidator()
    {
        RuleFor(x => x.ProductId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.COMPLEMENT_PRODUCT_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.COMPLEMENT_DETAIL_ID_REQUIRED);

        RuleFor(x => x.ProductName)
            .NotEmpty()
            .WithMessage(ResourceErrorMessages.COMPLEMENT_NAME_REQUIRED);

        // A complement quantity only has to be above zero, with no upper limit, unlike the 1 to 99
        // range for items and child items.
        RuleFor(x => x.Quantity)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.COMPLEMENT_QUANTITY_GREATER_THAN_ZERO);

        // Se tiver questionId, optionId é obrigatório
        RuleFor(x => x.OptionId)
            .NotNull()
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.COMPLEMENT_OPTION_ID_REQUIRED_WHEN_QUESTION_EXISTS)
            .When(x => x.QuestionId.HasValue && x.QuestionId.Value > 0);
    }
}

public class OrderChildItemValidator : AbstractValidator<OrderChildItemRequest>
{
    public OrderChildItemValidator()
    {
        // A child item always needs a QuestionId and an OptionId, whereas a complement needs an
        // OptionId only when its QuestionId is set.
        RuleFor(x => x.QuestionId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_QUESTION_ID_REQUIRED);

        RuleFor(x => x.OptionId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_OPTION_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_PRODUCT_DETAIL_ID_REQUIRED);

        RuleFor(x => x.ProductName)
            .NotEmpty()
            .WithMessage(ResourceErrorMessages.CHILD_PRODUCT_NAME_REQUIRED);

        // This uses the same 1 to 99 range as the parent item's quantity.
        RuleFor(x => x.Quantity)
            .InclusiveBetween(1, 99)
            .WithMessage(ResourceErrorMessages.CHILD_QUANTITY_BETWEEN_1_AND_99);
    }
}
