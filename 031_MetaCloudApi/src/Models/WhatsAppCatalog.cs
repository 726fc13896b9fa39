/*
 * Shared pieces of template messages: media references, the paging block of list replies, and the
 * components sent with a template message. The component factories set only the fields their kind
 * needs and leave the rest null, and ToJsonContent's settings drop those nulls from the JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MetaCloud.Api.Models
{
    public class WhatsAppMediaParameter
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// CreateImage sets only Id. With nulls dropped, such a parameter sends just "id" and no
        /// "link".
        /// </summary>
        [JsonProperty("link")]
        public string Link { get; set; }
    }

    public class WhatsAppPagingResponse
    {
        [JsonProperty("cursors")]
        public WhatsAppPagingCursors Cursors { get; set; }

        /// <summary>
        /// GetAllTemplatesAsync follows Next until it is null or empty, so a reply without "next"
        /// ends paging.
        /// </summary>
        [JsonProperty("next")]
        public string Next { get; set; }
    }

    public class WhatsAppPagingCursors
    {
        [JsonProperty("before")]
        public string Before { get; set; }

        [JsonProperty("after")]
        public string After { get; set; }
    }

    public class WhatsAppTemplateComponent
    {
        /// <summary>
        /// These lower-case values are what send requests carry. Template definitions use the
        /// upper-case TemplateComponentType values instead.
        /// </summary>
        private const string TypeHeader = "header";
        private const string TypeBody = "body";
        private const string TypeButton = "button";
        private const string SubTypeCopyCode = "copy_code";

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("sub_type")]
        public string SubType { get; set; }

        /// <summary>
        /// Nullable, so body and header components send no "index". Only CreateCopyCodeButton sets
        /// it.
        /// </summary>
        [JsonProperty("index")]
        public int? Index { get; set; }

        [JsonProperty("parameters")]
        public List<WhatsAppTemplateParameter> Parameters { get; set; }

        public static WhatsAppTemplateComponent CreateBody(List<WhatsAppTemplateParameter> parameters)
        {
            return new WhatsAppTemplateComponent { Type = TypeBody, Parameters = parameters };
        }

        public static WhatsAppTemplateComponent CreateImageHeader(string mediaId)
        {
            return new WhatsAppTemplateComponent
            {
                Type = TypeHeader,
                Parameters = new List<WhatsAppTemplateParameter> { WhatsAppTemplateParameter.CreateImage(mediaId) }
            };
        }

        public static WhatsAppTemplateComponent CreateCopyCodeButton(int index, string couponCode)
        {
            return new WhatsAppTemplateComponent
            {
                Type = TypeButton,
                SubType = SubTypeCopyCode,
                Index = index,
                Parameters = new List<WhatsAppTemplateParameter> { WhatsAppTemplateParameter.CreateCouponCode(couponCode) }
            };
        }

        /// <summary>
        /// Not serialized. The comparison is case-sensitive, so a Type of "BODY" does not count as
        /// a body here.
        /// </summary>
        [JsonIgnore]
        public bool IsBody => Type == TypeBody;
    }
}
