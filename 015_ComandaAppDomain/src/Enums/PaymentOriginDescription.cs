namespace ComandaApp.Domain.Enums;

/// <summary>
/// Descrição para origem do pagamento
/// </summary>
public class PaymentOriginDescription
{
    /// <summary>
    /// Descrição informada ao atributo "ORIGEMIDENTIFICADOR" para pagamentos realizados de forma manual pela máquina de cartão
    /// </summary>
    public static string SmartPosManual => "Smart POS";

    /// <summary>
    /// Descrição informada ao atributo "ORIGEMIDENTIFICADOR" para pagamentos realizados com o app para smart POS Cielo 
    /// </summary>
    public static string SmartPosCielo => "Smart POS Cielo";

    /// <summary>
    /// Descrição informada ao atributo "ORIGEMIDENTIFICADOR" para pagamentos realizados com o app para smart POS Stone 
    /// </summary>
    public static string SmartPosStone => "Smart POS Stone";

    /// <summary>
    /// Descrição informada ao atributo "ORIGEMIDENTIFICADOR" para pagamentos oriundos de pedidos do IFood
    /// </summary>
    public static string SmartPosIfood => "Smart POS iFood";
    public static string SmartPosPagBank => "Smart POS PagBank";
    public static string SmartPosGetnet => "Smart POS Getnet";
    public static string SmartPosMercadoPago => "Smart POS Mercado Pago";

    /// <summary>
    /// Descrição informada ao atributo "ORIGEMIDENTIFICADOR" para pagamentos oriundos do PDV
    /// </summary>
    public static string PDV => "Desktop";

    /// <summary>
    /// Descrição informada ao atributo "ORIGEMIDENTIFICADOR" para pagamentos oriundos do mobile PDV
    /// </summary>
    public static string Mobile => "Mobile";
}
