/*
 * Reply to a template creation request, read by CreateTemplateAsync: the new template's id, status
 * and category.
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class CreateTemplateResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }
    }
}
