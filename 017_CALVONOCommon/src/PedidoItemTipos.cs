namespace CALVONO.Common
{
    public enum PedidoItemTipos
    {
        Produto = 1,
        Complemento = 2,
        Combo = 3,
        ItemCombo = 4,
        ProdutoTamanho = 5,
        ProdutoTamanhoPersonalizado = 6,
        ProdutoFracionado = 7,
        Servico = 8
    }
}
