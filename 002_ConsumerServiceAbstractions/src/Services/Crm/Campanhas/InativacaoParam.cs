using Consumer.Abstractions.Encapsulation;

using Consumer.Abstractions.Extensions;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class InativacaoParam
    {

    }
}
