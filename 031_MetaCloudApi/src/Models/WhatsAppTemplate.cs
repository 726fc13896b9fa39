/*
 * Read side of a message template. GetAllTemplatesAsync deserializes each entry of the reply's
 * "data" array into one of these, with nested components, examples and buttons. The shapes mirror
 * CreateTemplateRequest's types but are separate classes, so a change on one side does not carry
 * over to the other.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MetaCloud.Api.Models
{
    public class WhatsAppTemplate
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parameter_format")]
        public string ParameterFormat { get; set; }

        [JsonProperty("components")]
        public List<TemplateComponentResponse> Components { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// WhatsAppTemplatesResponse's filters compare this against TemplateStatus values, ignoring
        /// case.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("sub_category")]
        public string SubCategory { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("rejected_reason")]
        public string RejectedReason { get; set; }
    }

    public class TemplateComponentResponse
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("example")]
        public TemplateExampleResponse Example { get; set; }

        [JsonProperty("buttons")]
        public List<TemplateButtonResponse> Buttons { get; set; }
    }

    public class TemplateExampleResponse
    {
        /// <summary>
        /// Only named-parameter examples are mapped. Other keys under "example", such as
        /// header_handle, are skipped by the deserializer.
        /// </summary>
        [JsonProperty("body_text_named_params")]
        public List<BodyTextNamedParam> BodyTextNamedParams { get; set; }
    }

    public class BodyTextNamedParam
    {
        [JsonProperty("param_name")]
        public string ParamName { get; set; }

        [JsonProperty("example")]
        public string Example { get; set; }
    }

    /// <summary>
    /// Unlike CreateTemplateButton, this class has no example field, so a button's example is not
    /// read back.
    /// </summary>
    public class TemplateButtonResponse
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
