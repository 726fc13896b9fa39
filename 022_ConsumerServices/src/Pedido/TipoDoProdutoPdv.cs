namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Recharge product types (PRODUTOS.CODIGOPRODUTOTIPO) the point of sale sells with quantity
    /// and price zeroed; codes follow the common types of CALVONO.Common.ProdutoTipos and TipoProdutoEnum.
    /// </summary>
    public enum TipoDoProdutoPdv
    {
        Recarga = 8,
        PacoteRecarga = 9
    }
}
