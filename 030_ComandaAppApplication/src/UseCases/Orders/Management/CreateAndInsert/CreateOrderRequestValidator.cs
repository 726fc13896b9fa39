/*
 * Declares the FluentValidation rules that a create-order request must pass before Execute reads
 * configuration or touches data. The request needs a positive table number and people count, an
 * optional observation of up to 50 characters, and a non-empty item list whose entries each go
 * through ItemValidator.
 */
using ComandaApp.Contracts.Requests.Orders;
using FluentValidation;
using static ComandaApp.Exception.ResourceErrorMessages;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert
{
    public class CreateOrderRequestValidator : AbstractValidator<CreateOrderRequest>
    {
        public CreateOrderRequestValidator()
        {
            RuleFor(x => x.NumberTable)
                       .GreaterThan(0)
                       .WithMessage(INVALID_TABLE_NUMBER);

            RuleFor(x => x.PeopleQuantity)
                       .GreaterThan(0)
                       .WithMessage(PEOPLE_QUANTITY_GREATER_THAN_ZERO);

            RuleFor(x => x.Observation)
                       .MaximumLength(50)
                       .WithMessage(OBSERVATION_MAX_50_CHARACTERS)
                       .When(x => !string.IsNullOrEmpty(x.Observation));

            RuleFor(x => x.Items)
                       .NotEmpty()
                       .WithMessage(ORDER_MIN_ONE_ITEM);

            // Runs only when items exist, so a null or empty list reports just the NotEmpty
            // message.
            RuleForEach(x => x.Items)
                      .SetValidator(new ItemValidator())
                      .When(x => x.Items != null && x.Items.Count > 0);
        }
    }
}
