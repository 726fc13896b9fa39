/*
 * Declares no members, so an instance carries no search criteria.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.AgendaModels
{
    public class PesquisaAgendaParam
    {

    }
}
