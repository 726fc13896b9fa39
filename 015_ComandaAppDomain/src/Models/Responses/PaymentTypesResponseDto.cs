/*
 * Response listing the payment types and POS devices a client can choose from. Each payment type
 * carries its allowed card operators and flags for the extra data it needs.
 */
namespace ComandaApp.Domain.Models.Responses;

public class PaymentTypesResponseDto
{
    public List<PaymentsDto> Payments { get; set; } = [];
    public List<PosDto> PosList { get; set; } = [];
}

public class PaymentsDto
{
    public int PaymentTypeId { get; set; }
    public string Description { get; set; } = string.Empty;
    public PaymentRequirementsDto Requirements { get; set; } = new();
    public List<CardOperatorDto> CardOperators { get; set; } = [];
}

/// <summary>
/// Tells the client which extra fields to collect for a payment type: card operator, POS,
/// authorization number or NSU.
/// </summary>
public class PaymentRequirementsDto
{
    public bool RequiresCardOperator { get; set; }
    public bool RequiresPos { get; set; }
    public bool RequiresAuthorizationNumber { get; set; }
    public bool RequiresNsu { get; set; }
}

public class CardOperatorDto
{
    public int CardOperatorId { get; set; }
    public string Name { get; set; } = string.Empty;
}

public class PosDto
{
    public int PosId { get; set; }
    public string Name { get; set; } = string.Empty;
}
