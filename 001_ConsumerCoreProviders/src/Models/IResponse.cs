/*
 * Contract for a response carrying its raw JSON request and reply, an HTTP status, and error text.
 */
using System.Net;

namespace Consumer.Core.Providers.Models
{
    public interface IResponse
    {
        string JsonRequest { get; set; }
        string JsonResponse { get; set; }
        HttpStatusCode StatusCode { get; set; }
        bool HasError();
        void AddError(HttpStatusCode statusCode);
        void AddError(string error);
        string GetError();
    }
}
