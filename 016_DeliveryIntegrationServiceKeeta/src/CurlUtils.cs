/*
 * Turns an HttpRequestMessage into one curl command line. The command starts with curl and adds -X
 * for any method other than GET. It then adds one -H per value of each request header, then each
 * content header, the body text as --data, and finally the quoted request URI. For a GET with one
 * bearer header the result reads curl -H "Authorization: Bearer t" "U".
 */
using System.Net.Http;
using System.Text;

namespace DeliveryIntegration.Service.Keeta;

public static class CurlUtils
{
    public static string ToCurlCommand(HttpRequestMessage request)
    {
        var curl = new StringBuilder();
        curl.Append("curl");

        // Método HTTP
        if (request.Method != HttpMethod.Get)
        {
            // GET is curl's default method, so the flag is written only for other methods.
            curl.Append($" -X {request.Method.Method}");
        }

        // Cabeçalhos
        foreach (var header in request.Headers)
        {
            foreach (var value in header.Value)
            {
                curl.Append($" -H \"{header.Key}: {value}\"");
            }
        }

        // Cabeçalhos do conteúdo (Content-Type, etc.)
        if (request.Content != null)
        {
            foreach (var header in request.Content.Headers)
            {
                foreach (var value in header.Value)
                {
                    curl.Append($" -H \"{header.Key}: {value}\"");
                }
            }

            // Corpo da requisição
            var body = request.Content.ReadAsStringAsync().Result;
            // An empty body adds no --data flag, so a request with empty content renders like one
            // without content.
            if (!string.IsNullOrEmpty(body))
            {
                curl.Append($" --data '{body}'");
            }
        }

        // URL
        curl.Append($" \"{request.RequestUri}\"");

        return curl.ToString();
    }
}
