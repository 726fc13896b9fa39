namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Parceiro de logística do padrão Open Delivery (sub-provider). O valor vai como texto no
    /// sourceID dos eventos. Os nomes repetidos são grafias usadas pelos chamadores.
    /// </summary>
    public enum OpenDeliveryOriginProvider : short
    {
        PicknGo = 1,
        PickngoFood = PicknGo,
        Logical = 2,
        Foody = 3,
        FoodEasy = Foody,
    }
}
