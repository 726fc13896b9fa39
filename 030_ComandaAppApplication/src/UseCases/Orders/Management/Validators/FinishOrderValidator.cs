/*
 * Validates a request to finish an order. The order id must be positive. When a document number is
 * present, a document type is also required, and the number must suit that type.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Management.Validators;

public class FinishOrderValidator : AbstractValidator<FinishOrderRequest>
{
    public FinishOrderValidator()
    {
        RuleFor(x => x.OrderId)
            .GreaterThan(0)
            .WithMessage(ResourceErrorMessages.ORDER_ID_REQUIRED);

        RuleFor(x => x.DocumentNumber)
            .Must((request, documentNumber) =>
                ValidateDocument(request.DocumentType.HasValue ? (DocumentTypes)request.DocumentType.Value : null, documentNumber))
            .WithMessage(ResourceErrorMessages.INVALID_DOCUMENT_FORMAT)
            .When(x => !string.IsNullOrEmpty(x.DocumentNumber));

        RuleFor(x => x.DocumentType)
            .NotNull()
            .WithMessage(ResourceErrorMessages.DOCUMENT_TYPE_REQUIRED)
            .When(x => !string.IsNullOrEmpty(x.DocumentNumber));
    }

    private static bool ValidateDocument(DocumentTypes? documentType, string? documentNumber)
    {
        if (string.IsNullOrWhiteSpace(documentNumber) || !documentType.HasValue)
            return true;

        // Remover caracteres não numéricos para validação
        var cleanDocument = new string(documentNumber.Where(char.IsDigit).ToArray());

        return documentType.Value switch
        {
            DocumentTypes.Cpf => cleanDocument.Length == 11,
            DocumentTypes.Cnpj => cleanDocument.Length == 14,
            DocumentTypes.Passport => !string.IsNullOrWhiteSpace(documentNumber), // Passaporte é alfanumérico
            _ => false
        };
    }
}
