/*
 * Describes one payment type with its requirement flags and the card operators that can be picked
 * for it.
 */
namespace ComandaApp.Contracts.Responses.Payments;

public class PaymentsResponse
{
    public int PaymentTypeId { get; set; }
    public string Description { get; set; } = string.Empty;
    public PaymentRequirementsResponse Requirements { get; set; } = new();
    public List<CardOperatorResponse> CardOperators { get; set; } = [];
}

/// <summary>
/// Four independent flags; this type sets no rule tying them to the operator list.
/// </summary>
public class PaymentRequirementsResponse
{
    public bool RequiresCardOperator { get; set; }
    public bool RequiresPos { get; set; }
    public bool RequiresAuthorizationNumber { get; set; }
    public bool RequiresNsu { get; set; }
}
