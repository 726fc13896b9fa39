namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Plataforma de origem de um pedido integrado (coluna PROVIDERORIGIN e chave das
    /// configurações). Os nomes repetidos são grafias usadas pelos chamadores para o mesmo valor.
    /// </summary>
    public enum OrderOriginProvider : short
    {
        MeldaNia = 1,
        iFood = 4,
        Ifood = iFood,
        IFood = iFood,
        Ninetyfood = 9,
        Didi = Ninetyfood,
        OpenDelivery = 10,
        Keeta = 11,
    }
}
