/*
 * Outer wrapper of a Graph API error reply. Its "error" property holds the MetaApiError details.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class MetaApiErrorResponse
    {
        [JsonProperty("error")]
        public MetaApiError Error { get; set; }
    }
}
