/*
 * Error object from a failed Graph API reply, filled through MetaApiErrorResponse and shown in
 * MetaApiException's message. Code is a plain int, so it reads as 0 when absent, while the subcode
 * stays null.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class MetaApiError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("error_subcode")]
        public int? ErrorSubcode { get; set; }

        [JsonProperty("error_user_title")]
        public string ErrorUserTitle { get; set; }

        [JsonProperty("error_user_msg")]
        public string ErrorUserMessage { get; set; }

        [JsonProperty("fbtrace_id")]
        public string FbTraceId { get; set; }
    }
}
