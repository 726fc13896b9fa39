namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Status that the point of sale reports back to the delivery platform for an integrated order.
    /// </summary>
    public enum OrderStatus
    {
        ACCEPTED,
        OUT_FOR_DELIVERY,
        DELIVERED
    }
}
