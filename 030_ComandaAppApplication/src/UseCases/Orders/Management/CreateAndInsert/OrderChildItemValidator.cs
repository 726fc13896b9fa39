/*
 * FluentValidation rules for a child item. The question, option, product and product-detail ids
 * must each be positive, the quantity must be a whole count from 1 to 99, and the free observation
 * is checked only when it is non-empty.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;

public class OrderChildItemValidator : AbstractValidator<ChildItemRequest>
{
    public OrderChildItemValidator()
    {
        RuleFor(x => x.QuestionId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_QUESTION_ID_REQUIRED);

        RuleFor(x => x.OptionId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_OPTION_ID_REQUIRED);

        RuleFor(x => x.ProductId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_PRODUCT_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.CHILD_PRODUCT_DETAIL_ID_REQUIRED);

        // Unlike flavor quantities, this is a count with both bounds included: 1 and 99 pass,
        // while 0 and 100 fail with different messages.
        RuleFor(x => x.Quantity)
            .GreaterThanOrEqualTo(1)
            .WithMessage(ResourceErrorMessages.CHILD_QUANTITY_MUST_BE_AT_LEAST_1)
            .LessThanOrEqualTo(99)
            .WithMessage(ResourceErrorMessages.CHILD_QUANTITY_MAX_99);

        // Same 250-character limit as flavor observations. Empty text skips the check.
        When(x => !string.IsNullOrEmpty(x.FreeObservation), () =>
        {
            RuleFor(x => x.FreeObservation)
                .MaximumLength(250)
                .WithMessage(ResourceErrorMessages.FREE_OBSERVATION_MAX_250_CHARACTERS);
        });
    }
}
