namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Como um item recebido vira item do pedido local. Os nomes repetidos são grafias usadas
    /// pelos chamadores para o mesmo papel.
    /// </summary>
    public enum ItemTypeForConsumer
    {
        UNKNOWN = 0,
        ITEM = 1,
        Produto = ITEM,
        COMBO = 2,
        ProdutoCombo = COMBO,
        ComboItem = COMBO,
        COMPLEMENTO = 3,
        Complemento = COMPLEMENTO,
        MEIA_A_MEIA = 4,
        Wizard = MEIA_A_MEIA,
        WizardOpcao = 5,
    }
}
