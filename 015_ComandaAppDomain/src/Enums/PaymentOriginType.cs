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
    Mobile = 6,

    /// <summary>
    /// Smart POS providers added later; the numbers are those the payment log reads (5 PagBank,
    /// 6 Getnet, 9 Mercado Pago), so they share 5 and 6 with the older PDV and Mobile origins.
    /// </summary>
    SmartPosPagBank = 5,

    SmartPosGetnet = 6,

    SmartPosMercadoPago = 9
}
