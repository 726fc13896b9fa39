/*
 * Reply to the post of file bytes into an upload session. UploadTemplateSampleAsync returns its
 * "h" value.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class UploadHandleResponse
    {
        [JsonProperty("h")]
        public string Handle { get; set; }
    }
}
