/*
 * Response type for a stock exit; the class declares no members.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels
{
    public class EstoqueSaidaResposta
    {

    }
}
