/*
 * FluentValidation rules for a short customer-creation request. Name and phone are required.
 * Email, postal code and street number are checked only when they are given and not blank.
 */
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Customers.Create;

public class CreateCustomerShortValidator : AbstractValidator<CreateCustomerRequest>
{
    public CreateCustomerShortValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage(ResourceErrorMessages.NAME_REQUIRED)
            .MaximumLength(80).WithMessage(ResourceErrorMessages.NAME_MUST_NOT_EXCEED_80_CHARACTERS);

        // The phone must be exactly 15 characters long. Its digits and punctuation are not checked
        // here.
        RuleFor(x => x.Phone)
            .NotEmpty().WithMessage(ResourceErrorMessages.PHONE_REQUIRED)
            .Length(15).WithMessage(ResourceErrorMessages.PHONE_NOT_VALID);

        When(x => !string.IsNullOrWhiteSpace(x.Email), () =>
        {
            RuleFor(x => x.Email)
                .EmailAddress()
                .WithMessage(ResourceErrorMessages.INVALID_EMAIL_FORMAT);
        });

        // The postal code must be five digits, a hyphen, then three digits: "01310-100" passes and
        // "01310100" fails. A value that is only whitespace skips the check.
        When(x => !string.IsNullOrWhiteSpace(x.PostalCode), () =>
        {
            RuleFor(x => x.PostalCode)
                .Matches("^\\d{5}-\\d{3}$")
                .WithMessage(ResourceErrorMessages.INVALID_POSTALCODE_FORMAT);
        });

        When(x => !string.IsNullOrWhiteSpace(x.Number), () =>
        {
            RuleFor(x => x.Number)
                .Matches("^\\d+$")
                .WithMessage(ResourceErrorMessages.STREET_NUMBER_MUST_BE_NUMERIC);
        });
    }
}
