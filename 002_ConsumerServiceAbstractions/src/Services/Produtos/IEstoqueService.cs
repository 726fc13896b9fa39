using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Stock movements per order item. The summaries describe physical movements for warehouses
    /// inside the unit and book-only movements for the others.
    /// </summary>
    public interface IEstoqueService
    {
        /// <summary>
        /// Executa o lançamento de entrada no estoque.
        /// Faz uma entrada física em todos os armazéns disponíveis dentro da unidade e filiais.
        /// Faz uma entrada escritural de consumo nos demais armazéns de produto.
        /// Não faz nada caso o controle de estoque para o produto esteja inativo.
        /// Valida empresa/unidade para só lançar estoque desses produtos nas filiais.
        /// </summary>
        IExecutionResponse LancarEntrada(LancamentoEstoqueEntradaParam param);

        /// <summary>
        /// Executa o lançamento de saída no estoque para um item.
        /// Caso o item seja um complemento verifica na regra do produto a composição
        /// de itens que precisam ser baixados do estoque.
        /// Faz saída física nos armazéns que pertencem a unidade e saída escritural
        /// nos armazéns que não pertencem.
        /// Não faz nada caso o controle de estoque para o produto esteja inativo.
        /// Valida empresa/unidade para só lançar estoque desses produtos nas filiais.
        /// </summary>
        SingleResponse<EstoqueSaidaResposta> LancarSaida(int codItemPedido, LancamentoEstoqueParam param);

        /// <summary>
        /// Executa o lançamento de devolução no estoque para um item.
        /// Caso o item seja um complemento verifica no item dono se o complemento está em formato
        /// de composição de itens que precisam ser entrados no estoque.
        /// Faz saída física nos armazéns que pertencem a unidade e saída escritural
        /// nos armazéns que não pertencem.
        /// Não faz nada caso o controle de estoque para o produto esteja inativo.
        /// Valida empresa/unidade para só lançar estoque desses produtos nas filiais.
        /// </summary>
        IExecutionResponse LancarDevolucao(int codItemPedido, LancamentoEstoqueParam param);
    }
}
