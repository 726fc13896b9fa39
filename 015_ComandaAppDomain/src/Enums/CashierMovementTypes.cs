namespace ComandaApp.Domain.Enums;

/// <summary>
/// Tipos de movimento no caixa 
/// </summary>
public class CashierMovementTypes
{
    /// <summary>
    /// Represents an entry addition movement type.
    /// </summary>
    public const char EntryAddition = 'A';

    /// <summary>
    /// Represents an exit bleeding movement type.
    /// </summary>
    public const char ExitBleeding = 'S';

    /// <summary>
    /// Represents an exit exclusion refund movement type.
    /// </summary>
    public const char ExitExclusionRefund = 'E';

    /// <summary>
    /// Represents an exit expense movement type.
    /// </summary>
    public const char ExitExpense = 'D';
}
