/*
 * Adds no members of its own beyond those inherited from ServiceUnit.
 */
using Consumer.ServiceAbstractions.Services.Produtos;

namespace Consumer.Services.V20.Produtos
{
    public class UnidadeComercializacaoService : ServiceUnit, IUnidadeComercializacaoService
    {
    }
}
