/*
 * Builds an ordered list of outgoing messages for one chat recipient. The recipient comes either
 * from an id or from a phone number that is reduced to digits and formatted by WhatsAppFormatting.
 * The factory methods choose the main target and, optionally, an alternative one. AddMessage then
 * stamps each message with both targets and a sequence number.
 */
using Consumer.Common.Formatting;
using Consumer.ServiceAbstractions.Services.ChatBots;
using CALVONO.Common.Extensions;
using System.Collections.Generic;

namespace Consumer.Services.V20.ChatBots
{
    public class MessageQueueService
    {
        /// <summary>
        /// Starts at 1 and goes up on each AddMessage, so messages are numbered 1, 2, 3 in the
        /// order they are added.
        /// </summary>
        private int sequence = 1;
        public string ChatTo { get; private set; }
        public string AlternativeChatTo { get; private set; }

        private readonly List<MessageBotInfo> lista = new List<MessageBotInfo>();

        /// <summary>
        /// Prefers the id. With an empty id the phone becomes the only target; otherwise the
        /// formatted phone becomes the alternative.
        /// </summary>
        public static MessageQueueService CreateFromIdOrPhone(string id, string phoneNumber)
        {
            if (string.IsNullOrEmpty(id))
                return CreateFromPhone(phoneNumber);

            var queue = CreateFromId(id);

            if (!string.IsNullOrEmpty(phoneNumber))
                queue.AlternativeChatTo = CreateFromPhone(phoneNumber).ChatTo;

            return queue;
        }

        public static MessageQueueService CreateFromPhoneOrId(string phoneNumber, string id)
        {
            // A phone with no digits counts as empty, so the id is used instead.
            if (string.IsNullOrEmpty(phoneNumber?.SelecionarApenasNumeros()))
                return CreateFromId(id);

            var queue = CreateFromPhone(phoneNumber);

            if (!string.IsNullOrEmpty(id))
                queue.AlternativeChatTo = id;

            return queue;
        }

        public static MessageQueueService CreateFromPhone(string phoneNumber)
        {
            var phoneNumberOnlyNumbers = phoneNumber.SelecionarApenasNumeros();
            ITextFormatting formatting = new WhatsAppFormatting();
            var queue = new MessageQueueService
            {
                ChatTo = formatting.ToContact(phoneNumberOnlyNumbers)
            };
            return queue;
        }

        public static MessageQueueService CreateFromId(string id)
        {
            var queue = new MessageQueueService()
            {
                ChatTo = id
            };
            return queue;
        }


        public void AddMessage(string message)
        {
            MessageBotInfo item = new MessageBotInfo
            {
                Sequence = sequence++,
                To = ChatTo,
                AlternativeTo = AlternativeChatTo,
                Body = message
            };

            lista.Add(item);
        }

        public IEnumerable<MessageBotInfo> GetList()
        {
            // Returns the internal list itself, so messages added later also show up through it.
            return lista;
        }
    }
}
