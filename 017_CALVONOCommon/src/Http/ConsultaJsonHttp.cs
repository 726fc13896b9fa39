using System;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace CALVONO.Common.Http
{
    /// <summary>
    /// GET of a JSON answer from the web services the common code consults (CEP, mapas).
    /// </summary>
    internal static class ConsultaJsonHttp
    {
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>The answer read as <typeparamref name="T"/> (data contract); null when the status is not a success.</summary>
        internal static async Task<T> ObterAsync<T>(string url) where T : class
        {
            var response = await httpClient.GetAsync(url).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;

            using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
        }
    }
}
