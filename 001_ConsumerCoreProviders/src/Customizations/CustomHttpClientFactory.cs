/*
 * Maps each name to one HttpClient built on that name's first request; later requests return the
 * stored instance.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace Consumer.Core.Providers.Customizations
{
    /// <summary>
    /// Clients with the same non-empty name are reused; access to the dictionary is
    /// serialized by a lock.
    /// </summary>
    public class CustomHttpClientFactory : IHttpClientFactory
    {
        IDictionary<string, HttpClient> _httpClients;
        private readonly object _syncRoot = new object();
        public HttpClient CreateClient(string name)
        {
            lock (_syncRoot)
            {
                // Built lazily inside the lock so two first callers cannot each create a map.
                if (_httpClients == null)
                    _httpClients = new Dictionary<string, HttpClient>();

                if (!string.IsNullOrEmpty(name))
                {
                    if (_httpClients.ContainsKey(name))
                        return _httpClients[name];

                    var httpClient = new HttpClient();
                    _httpClients.Add(name, httpClient);
                    return httpClient;
                }
            }

            // Null or empty names skip the map, so each such call gets a new client.
            return new HttpClient();
        }
    }
}
