namespace ComandaApp.Domain.Enums;

/// <summary>
/// Status de entrega para pedidos das plataformas Ifood, Zé Delivery
/// </summary>
public class DeliveryStatus
{
    /// <summary>
    /// Aberto
    /// </summary>
    public const string ABERTO = "I";

    /// <summary>
    /// Em preparo
    /// </summary>
    public const string EM_PREPARO = "P";

    /// <summary>
    /// Pronto para retirada
    /// </summary>
    public const string PRONTO_PARA_RETIRADA = "A";

    /// <summary>
    /// Saiu para entrega
    /// </summary>
    public const string SAIU_PARA_ENTREGA = "S";

    /// <summary>
    /// Finalizado/Entregue
    /// </summary>
    public const string FINALIZADO_ENTREGUE = "F";
}
