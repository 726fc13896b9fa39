namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Situação dos itens de um pedido integrado: Issues quando algum item não foi encontrado.
    /// </summary>
    public enum StatusItemsOrderIntegration : short
    {
        NONE = 0,
        Ok = 1,
        Issues = 2,
    }
}
