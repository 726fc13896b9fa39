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
        Servico = 8,
        // Other names the order services use for the same stored values.
        Tamanho = ProdutoTamanho,
        TAMANHO = ProdutoTamanho,
        TamanhoPersonalizado = ProdutoTamanhoPersonalizado,
        Fracionado = ProdutoFracionado,
        COMBO = Combo,
        COMPLEMENTO = Complemento,
        DetalheProduto = Produto,
        NovoTamanhoPersonalizado = ProdutoTamanhoPersonalizado,
        Personalizado = ProdutoTamanhoPersonalizado,
        /// <summary>
        /// TamanhoComplemento (9) and the members after it are new values, not aliases. Pizza
        /// equals 9.
        /// </summary>
        TamanhoComplemento = 9,
        Pizza = TamanhoComplemento,
        Promocao = 10,
        Conteudo = 11,
        Grade = 12,
        Parte = 13,
        ParteDesconsiderada = 14,
        Vasilhame = 15,
        // Other names the mobile app uses for the same stored values.
        Normal = Produto,
        ProdutoPrincipal = Produto,
        ComplementoPedido = Complemento
    }
}
