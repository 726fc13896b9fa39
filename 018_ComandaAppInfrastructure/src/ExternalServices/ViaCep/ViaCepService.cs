/*
 * Fetches an address for an eight-digit postal code from a JSON web endpoint and returns null on
 * invalid input or an unusable reply. The request path is the base URL, then the code, then
 * "/json/".
 */
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.ExternalServices;
using System.Net.Http.Json;
using System.Text.Json;

namespace ComandaApp.Infrastructure.ExternalServices.ViaCep
{
    public class ViaCepService : IViaCepService
    {
        private const string ViaCepBaseUrl = "https://viacep.com.br/ws/";
        private readonly HttpClient _httpClient;

        public ViaCepService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<AddressViaCep?> GetAddressByCepAsync(string cep)
        {
            cep = cep.Replace("-", "").Replace(".", "").Trim();
            // Same normalization as the other lookup: "12.345-678" becomes "12345678", and any
            // other length or non-numeric text returns null.
            if (cep.Length != 8 || !long.TryParse(cep, out long _))
                return null;

            var response = await _httpClient.GetAsync($"{ViaCepBaseUrl}{cep}/json/");
            if (!response.IsSuccessStatusCode)
                return null;

            try
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                var data = JsonSerializer.Deserialize<AddressViaCep>(
                    jsonString,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                );

                // Here the emptiness check uses Uf and Localidade, and a null result from
                // deserialization is also returned as null.
                return data is not null && string.IsNullOrWhiteSpace(data.Uf) && string.IsNullOrWhiteSpace(data.Localidade)
                    ? null
                    : data;
            }
            catch
            {
                return null;
            }
        }
    }
}
