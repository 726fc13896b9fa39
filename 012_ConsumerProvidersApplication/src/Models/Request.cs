/*
 * Base for outgoing provider calls, holding the URL, method, content type, culture, credentials
 * and extra headers that BaseService turns into the HTTP message; all of these are marked
 * JsonIgnore as metadata rather than payload. A new request starts with the current culture, or
 * pt-BR when that is unusable, and an empty header dictionary.
 */
using Consumer.Core.Json;
using Consumer.Providers.Application.Jwt;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace Consumer.Providers.Application.Models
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
        public IDictionary<string, string> Headers { get; set; }

        [JsonIgnore]
        public RequestMethod Method { get; set; }

        /// <summary>
        /// Indica se a operação é idempotente e pode ser reenviada com segurança em caso de
        /// falha transitória. GET é sempre retentado; POST/PUT/PATCH (escrita) só são
        /// retentados quando este campo é <c>true</c>. O campo fica fora do contrato HTTP via
        /// <see cref="JsonIgnoreAttribute"/>.
        /// </summary>
        [JsonIgnore]
        public bool IsIdempotent { get; set; }

        /// <summary>
        /// Serialized anew on every read, so it reflects the request's current state.
        /// </summary>
        [JsonIgnore]
        public string JsonRequest => Consumer.Core.Json.JsonConverter.Serialize(this);

        public Request()
        {
            // Runs before any subclass constructor body, which can call SetAcceptLanguage again to
            // override it.
            SetAcceptLanguage(CultureInfo.CurrentCulture);
            Headers = new Dictionary<string, string>();
        }

        public void AddBearerAuthentication(string token)
        {
            // An empty token leaves any Authentication already set in place.
            if (string.IsNullOrEmpty(token)) return;

            Authentication = new BearerAuthentication(token);
        }

        public void AddAppTokenHeader(string appToken)
        {
            AddHeader("X-APP-TOKEN", appToken);
        }

        public void AddUserTokenHeader(string userToken)
        {
            AddHeader("X-USER-TOKEN", userToken);
        }

        public void AddHeader(string keyName, string value)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(value)) return;

            // An existing key gets its value replaced, since Dictionary.Add would throw on a
            // duplicate key.
            if (Headers.Any() && Headers.ContainsKey(keyName))
                Headers[keyName] = value;
            else
                Headers.Add(keyName, value);
        }

        public bool HasAcceptLanguage()
            => IsAcceptLanguage(AcceptLanguage);

        /// <summary>
        /// InvariantCulture has an empty Name, so either of the last two tests excludes it.
        /// </summary>
        private bool IsAcceptLanguage(CultureInfo culture)
            => culture != null && culture != CultureInfo.InvariantCulture && !string.IsNullOrEmpty(culture.Name);

        public void SetAcceptLanguage(CultureInfo culture)
        {
            // For example, en-US is kept, while null or InvariantCulture becomes pt-BR, so this
            // method never stores an unusable culture.
            if (IsAcceptLanguage(culture)) AcceptLanguage = culture;
            else AcceptLanguage = CultureInfo.GetCultureInfo("pt-BR");
        }

        public bool HasHeaders()
            => Headers != null && Headers.Any();

        public virtual bool HasAuthentication()
        {
            // Virtual so subclasses can change the rule; by default a Bearer credential with an
            // empty token counts as none.
            return Authentication != null && Authentication.IsValid();
        }

        public virtual string GetQueryString()
        {
            // BaseService uses this text as the GET query of Json requests and as the content of
            // QueryString requests.
            return this.ToQueryString();
        }
    }
}
