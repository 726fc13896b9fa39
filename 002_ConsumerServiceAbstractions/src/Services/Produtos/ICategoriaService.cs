/*
 * Category service contract; it declares no members.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos
{
    public interface ICategoriaService
    {
    }
}
