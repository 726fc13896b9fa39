namespace Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels
{
    public class LancamentoEstoqueEntradaParam
    {

    }
}
