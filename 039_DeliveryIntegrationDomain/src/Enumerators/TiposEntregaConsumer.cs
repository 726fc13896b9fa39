namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Tipo de entrega do pedido no Consumer (DELIVERY.CODIGOTIPOENTREGA), como o hub grava:
    /// mesmos códigos de CALVONO.Common.EntregaTipos.
    /// </summary>
    public enum TiposEntregaConsumer
    {
        Entregar = 1,
        RetirarBalcao = 2,
        RetirarLoja = 3,
    }
}
