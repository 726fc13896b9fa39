/*
 * Builds URL query strings from a parameter map, and maps five order integration statuses to
 * action path segments, with an empty string for any other status.
 */
using DeliveryIntegration.Domain.Enumerators;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace DeliveryIntegration.Service.Keeta.Utils;

public static class UrlUtils
{
    public static string GetQueryString(Dictionary<string, object> queryParamMap)
    {
        var queryParamBuilder = new StringBuilder();
        // Empty before the first pair and & afterwards, so separators fall only between pairs.
        var splitChar = "";

        // A null or empty map yields an empty string, not a lone question mark.
        if (queryParamMap != null && queryParamMap.Count > 0)
        {
            queryParamBuilder.Append("?");

            foreach (var entry in queryParamMap)
            {
                string key = entry.Key;
                // Pairs follow the dictionary's enumeration order, with values as ToString text
                // and null as empty text; {a:1, b:2} gives ?a=1&b=2.
                string value = entry.Value?.ToString();

                queryParamBuilder.Append(splitChar);
                queryParamBuilder.Append($"{key}={value}");
                splitChar = "&";
            }
        }

        return queryParamBuilder.ToString();
    }
    /// <summary>
    /// Retorna a URL do status
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public static string RetornaUrlStatus(StatusOrderIntegration status)
        => status switch
        {
            StatusOrderIntegration.Confirmed => "confirm",
            StatusOrderIntegration.ReadyToPickup => "readyForPickup",
            StatusOrderIntegration.RequestCancellation => "requestCancellation",
            StatusOrderIntegration.Delivering => "dispatch",
            StatusOrderIntegration.DeliveredCompleted => "delivered",
            _ => "",
        };
}
