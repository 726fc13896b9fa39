/*
 * Reply to a sent message. On success, SendMessageAsync fills it from the JSON and sets Success.
 * On a failed status, only Success, StatusCode and Error are set, so Contacts and Messages stay
 * null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MetaCloud.Api.Models.Response
{
    public class WhatsAppContactResponse
    {
        /// <summary>
        /// Pairs the number as given in the request with the wa_id the reply reports for it.
        /// </summary>
        [JsonProperty("input")]
        public string Input { get; set; }

        [JsonProperty("wa_id")]
        public string WaId { get; set; }
    }

    public class WhatsAppMessageIdResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("message_status")]
        public string MessageStatus { get; set; }
    }

    public class WhatsAppMessageResponse : Response
    {
        [JsonProperty("messaging_product")]
        public string MessagingProduct { get; set; }

        [JsonProperty("contacts")]
        public IEnumerable<WhatsAppContactResponse> Contacts { get; set; }

        [JsonProperty("messages")]
        public IEnumerable<WhatsAppMessageIdResponse> Messages { get; set; }
    }
}
