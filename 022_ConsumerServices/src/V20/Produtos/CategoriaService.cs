/*
 * Empty service whose behaviour all comes from ServiceUnit.
 */
using Consumer.ServiceAbstractions.Services.Produtos;

namespace Consumer.Services.V20.Produtos
{
    public class CategoriaService : ServiceUnit, ICategoriaService
    {
    }
}
