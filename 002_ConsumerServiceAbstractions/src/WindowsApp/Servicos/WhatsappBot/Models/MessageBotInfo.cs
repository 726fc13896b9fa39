/*
 * Plain data holder pairing a sequence number with a recipient and message text.
 */
namespace WindowsApp.Servicos.WhatsappBot.Models
{
    public class MessageBotInfo
    {
        public int Sequence { get; set; }

        public string To { get; set; }

        public string Body { get; set; }
    }
}
