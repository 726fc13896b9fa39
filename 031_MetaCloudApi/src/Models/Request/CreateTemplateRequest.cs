/*
 * Body for creating a message template, which CreateTemplateAsync serializes into the Graph API's
 * snake_case fields. A request holds a list of components, and each component can carry text, a
 * format, an example and buttons. The constants classes hold upper-case values for these string
 * fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MetaCloud.Api.Models.Request
{
    public class CreateTemplateRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("parameter_format")]
        public string ParameterFormat { get; set; }

        /// <summary>
        /// Starts as an empty list, so components can be added without a null check. An empty list
        /// still serializes as [], because the serializer settings drop only null values.
        /// </summary>
        [JsonProperty("components")]
        public List<CreateTemplateComponent> Components { get; set; } = new List<CreateTemplateComponent>();
    }

    public class CreateTemplateComponent
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// Left null unless set, and ToJsonContent drops nulls. A component without an example
        /// therefore sends no "example" key at all.
        /// </summary>
        [JsonProperty("example")]
        public CreateTemplateExample Example { get; set; }

        [JsonProperty("buttons")]
        public List<CreateTemplateButton> Buttons { get; set; }
    }

    public class CreateTemplateExample
    {
        /// <summary>
        /// Both lists are optional. Only the ones that are set reach the JSON, so a header-only
        /// example carries no "body_text_named_params".
        /// </summary>
        [JsonProperty("header_handle")]
        public List<string> HeaderHandle { get; set; }

        [JsonProperty("body_text_named_params")]
        public List<NamedParameterExample> BodyTextNamedParams { get; set; }
    }

    public class NamedParameterExample
    {
        [JsonProperty("param_name")]
        public string ParamName { get; set; }

        [JsonProperty("example")]
        public string Example { get; set; }
    }

    public class CreateTemplateButton
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("example")]
        public string Example { get; set; }
    }
}
