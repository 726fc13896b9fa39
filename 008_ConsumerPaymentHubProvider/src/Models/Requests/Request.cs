/*
 * Base of the request models: it holds transport settings, all excluded from System.Text.Json
 * output, and gathers authentication headers. The base constructor first picks the Accept-Language
 * culture. Derived constructors then set content type and method and call the token methods. Those
 * methods add headers to one shared HeaderAuthentication.
 */
using Consumer.PaymentHub.Provider.Extensions;
using System;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public abstract class Request : IRequest
    {
        [JsonIgnore]
        public string ResourceUrl { get; set; }
        [JsonIgnore]
        public Guid? RequestId { get; set; }        
        [JsonIgnore]
        public ContentType ContentType { get; protected set; }
        [JsonIgnore]
        public CultureInfo AcceptLanguage { get; protected set; }        
        [JsonIgnore]
        public IAuthentication Authentication { get; set; }
        [JsonIgnore]
        public RequestMethod Method { get; set; }
        [JsonIgnore]
        public string JsonRequest { get; set; }

        public Request()
        {
            SetAcceptLanguage(CultureInfo.CurrentCulture);
        }

        public void AddAppTokenHeaderAuthentication(string appToken)
        {
            AddHeaderAuthentication("X-APP-TOKEN", appToken);
        }

        public void AddUserTokenHeaderAuthentication(string userToken)
        {
            AddHeaderAuthentication("X-USER-TOKEN", userToken);
        }

        /// <summary>
        /// Skips an empty key or value, so a missing token adds nothing and HasAuthentication can
        /// stay false. The first header creates the HeaderAuthentication, and later headers are
        /// added to it. That step needs Authentication to be a HeaderAuthentication; otherwise the
        /// cast throws InvalidCastException.
        /// </summary>
        public void AddHeaderAuthentication(string keyName, string value)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(value))
                return;

            if (Authentication == null)
                Authentication = new HeaderAuthentication(keyName, value);
            else
            {
                var header = (HeaderAuthentication)Authentication;
                header.AddHeader(keyName, value);

                Authentication = header;
            }
        }

        public bool HasAcceptLanguage()
        {
            return IsAcceptLanguage(AcceptLanguage);
        }

        private bool IsAcceptLanguage(CultureInfo culture)
        {
            // Rejects null, the invariant culture and any culture without a name, so only a named
            // culture counts as a language.
            return culture != null && culture != CultureInfo.InvariantCulture && !string.IsNullOrEmpty(culture.Name);
        }

        /// <summary>
        /// Falls back to pt-BR when the culture is rejected. For example, if the current culture is
        /// invariant, the constructor leaves AcceptLanguage as pt-BR.
        /// </summary>
        public void SetAcceptLanguage(CultureInfo culture)
        {
            if (IsAcceptLanguage(culture))
                AcceptLanguage = culture;
            else
                AcceptLanguage = CultureInfo.GetCultureInfo("pt-BR");
        }

        public virtual bool HasAuthentication()
        {
            return Authentication != null && Authentication.IsValid();
        }

        public virtual string GetQueryString()
        {
            return this.ToQueryString();
        }
    }
}
