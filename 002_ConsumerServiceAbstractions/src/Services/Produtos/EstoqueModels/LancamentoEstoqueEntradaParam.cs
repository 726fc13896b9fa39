namespace Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels
{
    /// <summary>Stock in of a variant (PRODUTODETALHE): the quantity that comes in and the note of the movement.</summary>
    public class LancamentoEstoqueEntradaParam : LancamentoEstoqueParam
    {
        public int CodigoProdutoDetalhe { get; set; }
        public decimal Quantidade { get; set; }
        public string Observacao { get; set; }
    }
}
