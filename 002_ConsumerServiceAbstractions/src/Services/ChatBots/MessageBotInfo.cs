/*
 * Message record with an integer Sequence, a To destination, a Body and an AlternativeTo
 * destination.
 */
namespace Consumer.ServiceAbstractions.Services.ChatBots
{
    public class MessageBotInfo
    {
        public int Sequence { get; set; }

        public string To { get; set; }

        public string Body { get; set; }

        public string AlternativeTo { get; set; }
    }
}
