/*
 * Looks up an eight-digit postal code through an HTTP GET that asks for JSON and maps the reply to
 * an address. It returns null instead of throwing when the code is malformed, the status is not
 * success, or the body is blank or unreadable.
 */
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.ExternalServices;
using System.Net.Http.Json;
using System.Text.Json;

namespace ComandaApp.Infrastructure.ExternalServices.RepublicaVirtual
{
    public class RepublicaVirtualService : IRepublicaVirtualService
    {
        private const string RepublicaVirtualBaseUrl = "http://cep.republicavirtual.com.br/web_cep.php";
        private readonly HttpClient _httpClient;

        public RepublicaVirtualService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<AddressVirtualRepublic?> GetAddressByCepAsync(string cep)
        {
            cep = cep.Replace("-", "").Replace(".", "").Trim();
            // Dashes, dots and outer spaces are stripped first, so "01310-100" becomes "01310100"
            // and passes, while a seven-digit code returns null without a request.
            if (cep.Length != 8 || !long.TryParse(cep, out long _))
                return null;

            var url = $"{RepublicaVirtualBaseUrl}?cep={cep}&formato=json";
            var response = await _httpClient.GetAsync(url);
            if (!response.IsSuccessStatusCode)
                return null;

            try
            {
                var jsonString = await response.Content.ReadAsStringAsync();
                var data = JsonSerializer.Deserialize<AddressVirtualRepublic>(
                    jsonString,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                );

                // Blank Uf and Logradouro together mean not found.
                return data is not null && string.IsNullOrWhiteSpace(data.Uf) && string.IsNullOrWhiteSpace(data.Logradouro)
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
