/*
 * Base of the return and entry stock posting inputs; it holds the code of the posting user.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels
{
    public class LancamentoEstoqueParam
    {
        public int CodigoUsuario { get; set; }
    }
}
