/*
 * Reply that opens an upload session. Its id becomes the path that the file bytes are posted to.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class UploadSessionResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
