/*
 * Keeps a dictionary of named header values that authenticate a request. AddHeader fills the
 * dictionary, and IsValid reports whether at least one header was added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class HeaderAuthentication : IAuthentication
    {
        public IDictionary<string, string> Headers { get; set; }
        public string KeyName { get; private set; }
        public string Value { get; private set; }
        public AuthenticationType Type { get; private set; }

        public HeaderAuthentication()
        {
            Type = AuthenticationType.Header;
            Headers = new Dictionary<string, string>();
        }

        public HeaderAuthentication(string keyName, string value) : this()
        {
            AddHeader(keyName, value);
        }

        /// <summary>
        /// Ignores a null or empty key or value, so a missing token stores nothing. A repeated key
        /// overwrites the old value: adding X-APP-TOKEN with a, then with b, leaves one entry of b.
        /// Returns this so calls can be chained.
        /// </summary>
        public HeaderAuthentication AddHeader(string keyName, string value)
        {
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(value))
                return this;

            if (Headers.Any() && Headers.ContainsKey(keyName))
                Headers[keyName] = value;
            else
                Headers.Add(keyName, value);

            return this;
        }

        public bool IsValid()
        {
            return Headers != null && Headers.Any();
        }
    }
}
