/*
 * Validates one complement on an order item, applied to each element by ItemValidator. The product
 * id, detail id and quantity must all be positive. A complement tied to a question must also name
 * a positive option.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;

public class OrderComplementValidator : AbstractValidator<ComplementRequest>
{
    public OrderComplementValidator()
    {
        RuleFor(x => x.ProductId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.COMPLEMENT_PRODUCT_ID_REQUIRED);

        RuleFor(x => x.ProductDetailId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.COMPLEMENT_DETAIL_ID_REQUIRED);

        RuleFor(x => x.Quantity)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.ITEM_QUANTITY_MUST_BE_INTEGER_OR_DECIMAL);

        // When QuestionId is zero or less, OptionId is not checked and may be null.
        When(x => x.QuestionId > 0 && x.QuestionId > 0, () =>
        {
            RuleFor(x => x.OptionId)
                .NotNull()
                .GreaterThan(0)
                .WithMessage(ResourceErrorMessages.COMPLEMENT_OPTION_ID_REQUIRED_WHEN_QUESTION_EXISTS);
        });
    }
}
