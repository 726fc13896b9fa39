

/*
 * Parameter type with no members, so only its type carries meaning.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class InativacaoParam
    {

    }
}
