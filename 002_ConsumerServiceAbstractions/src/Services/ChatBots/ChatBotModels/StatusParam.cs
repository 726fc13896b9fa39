/*
 * Parameter object of three strings, ReceiverId, ReceiverName and Status, each null until
 * assigned.
 */
namespace Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels
{
    public class StatusParam
    {
        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public string Status { get; set; }
    }
}
