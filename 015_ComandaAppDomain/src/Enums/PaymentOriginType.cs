namespace ComandaApp.Domain.Enums;

/// <summary>
/// Values start at 1; Mobile stays only so that stored payments still map.
/// </summary>
public enum PaymentOriginType
{
    /// <summary>
    /// Pagamentos pela SmartPOS, como NFC, Link, Maquininha Manual. Usa TEF-Terminal.
    /// </summary>
    SmartPosManual = 1,

    SmartPosCielo = 2,

    SmartPosStone = 3,

    SmartPosIfood = 4,

    /// <summary>
    /// Pagamentos pelo ComandaApp PDV. Usa TEF-PayGo.
    /// </summary>
    PDV = 5,

    /// <summary>
    /// [DEPRECATED] Migrar pagamento para SmartPOS.
    /// </summary>
    Mobile = 6
}
