/*
 * Body for sending a template message. Three fields default to fixed values, so a caller normally
 * sets only To and Template before passing it to SendMessageAsync.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Request
{
    public class WhatsAppMessageRequest
    {
        [JsonProperty("messaging_product")]
        public string MessagingProduct { get; set; } = "whatsapp";

        [JsonProperty("to")]
        public string To { get; set; }

        [JsonProperty("recipient_type")]
        public string RecipientType { get; set; } = "individual";

        [JsonProperty("type")]
        public string Type { get; set; } = "template";

        [JsonProperty("template")]
        public WhatsAppTemplateRequest Template { get; set; }
    }
}
