/*
 * FluentValidation rules for a customer creation request: name and phone are always required,
 * while email, postal code and street number are checked only when filled in.
 */
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Customers.Validators;

public class CreateCustomerShortValidator : AbstractValidator<CreateCustomerRequest>
{
    public CreateCustomerShortValidator()
    {
        // An empty name and a name over 80 characters fail with different messages.
        RuleFor(x => x.Name)
        .NotEmpty().WithMessage(ResourceErrorMessages.NAME_REQUIRED)
        .MaximumLength(80).WithMessage(ResourceErrorMessages.NAME_MUST_NOT_EXCEED_80_CHARACTERS);

        // Length(15) demands exactly 15 characters, so a 14-character phone fails with
        // PHONE_NOT_VALID.
        RuleFor(x => x.Phone)
         .NotEmpty().WithMessage(ResourceErrorMessages.PHONE_REQUIRED)
         .Length(15).WithMessage(ResourceErrorMessages.PHONE_NOT_VALID);

        // Null, empty or whitespace-only emails skip this rule and are accepted.
        RuleFor(x => x.Email)
            .EmailAddress().WithMessage(ResourceErrorMessages.INVALID_EMAIL_FORMAT)
            .When(x => !string.IsNullOrWhiteSpace(x.Email));

        // Needs five digits, a hyphen, then three digits: 12345-678 passes, 12345678 fails.
        RuleFor(x => x.PostalCode)
            .Matches(@"^\d{5}-\d{3}$").WithMessage(ResourceErrorMessages.INVALID_POSTALCODE_FORMAT)
            .When(x => !string.IsNullOrWhiteSpace(x.PostalCode));

        // Digits only, at least one: 12A fails.
        RuleFor(x => x.Number)
            .Matches(@"^\d+$").WithMessage(ResourceErrorMessages.STREET_NUMBER_MUST_BE_NUMERIC)
            .When(x => !string.IsNullOrWhiteSpace(x.Number));
    }
}
