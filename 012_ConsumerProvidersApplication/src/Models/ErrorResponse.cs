/*
 * Error body shape; BaseService keeps its Message, while the HTTP status overrides its StatusCode.
 */
using System.Net;

namespace Consumer.Providers.Application.Models
{
    public class ErrorResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string Detailed { get; set; }
    }
}
