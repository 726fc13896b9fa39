/*
 * Reply to a media upload. UploadMediaAsync hands its id back to the caller.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class UploadMediaResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
