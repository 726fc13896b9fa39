/*
 * Display names for online order providers and the starting code, 1000, for custom delivery
 * providers.
 */
namespace Consumer.ServiceAbstractions.Services.PedidosOnline;

public static class ConstantesPedidoOnline
{
    /// <summary>
    /// Each property is expression-bodied and returns the same literal on every read.
    /// </summary>
    public static string ProviderNameMeldaNia => "MeldaNia";
    public static string ProviderNameIFood => "iFood";
    public static string ProviderNameDidi => "99Food";
    public static string ProviderNameOpenDelivery => "Serviços Logísticos";
    public static string ProviderNameKeeta => "Keeta";
    public static int CodigoInicialProviderDeliveryCustom => 1000;
}
