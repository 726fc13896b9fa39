/*
 * Declares no members; an instance carries no data beyond its type.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.MeldaNiaGuideModels
{
    public class AtualizacaoParam
    {

    }
}
