/*
 * Outcome fields that SendMessageAsync sets itself. StatusCode holds the numeric HTTP code as
 * text, such as "400".
 */
using Newtonsoft.Json;

namespace MetaCloud.Api.Models.Response
{
    public class Response
    {
        public bool Success { get; set; }

        public string Error { get; set; }

        public string StatusCode { get; set; }
    }
}
