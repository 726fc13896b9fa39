/*
 * Records a response's error as text, as an HTTP status of 400 or more, or as both; GetError
 * prefers the text, and adding text without an error status sets the status to 400.
 */
using System.Net;

namespace Consumer.Core.Providers.Models
{
    public abstract class BaseResponse : IResponse
    {
        private string _error;

        public string JsonRequest { get; set; }
        public string JsonResponse { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public virtual void AddError(HttpStatusCode statusCode)
        {
            // Statuses below 400 are ignored, so 200 leaves both StatusCode and the text
            // unchanged.
            if (IsError(statusCode))
            {
                StatusCode = statusCode;
                _error = statusCode.ToString();
            }
        }
        public virtual void AddError(string error)
        {
            BadRequest();
            _error = error;
        }
        public virtual string GetError()
        {
            // After AddError(HttpStatusCode.NotFound) this returns "NotFound" from the stored
            // text; "404 - NotFound" appears only when StatusCode was set directly.
            return _error ?? GetStatusError();
        }
        protected string GetStatusError()
        {
            if (HasStatusError())
                return $"{(int)StatusCode} - {StatusCode}";
            return string.Empty;
        }
        public virtual bool HasError()
        {
            return !string.IsNullOrEmpty(_error) || HasStatusError();
        }
        protected virtual bool HasStatusError()
        {
            return IsError(StatusCode);
        }
        protected bool IsError(HttpStatusCode statusCode)
        {
            return (int)statusCode >= 400;
        }
        protected void BadRequest()
        {
            if (!HasStatusError())
                StatusCode = HttpStatusCode.BadRequest;
        }
    }
}
