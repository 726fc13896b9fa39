/*
 * Signs requests with HMAC-SHA256. The URL, any query parameters sorted by key and any JSON body
 * are joined with & into one string. That string is hashed with the client secret as key and
 * returned as Base64. The shorter overloads pass null for the parts they lack, and VerifySignature
 * recomputes the signature and compares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DeliveryIntegration.Service.Keeta.Utils;

public static class SignatureUtils
{
    public static string GenerateSignature(string url, Dictionary<string, object> queryParamMap, string bodyJSONString, string clientSecret)
    {
        // URL and secret are checked outside the HMAC try block, so empty values surface as
        // ArgumentException rather than InvalidOperationException.
        if (string.IsNullOrEmpty(url))
        {
            throw new ArgumentException("URL  não pode ser nulo ou vazio", nameof(url));
        }

        if (string.IsNullOrEmpty(clientSecret))
        {
            throw new ArgumentException("Client Secret não pode ser nulo ou vazio", nameof(clientSecret));
        }

        string data = BuildSignatureString(url, queryParamMap, bodyJSONString);
        string signature = ComputeHmacSha256Signature(clientSecret, data);
        return signature;
    }

    public static string GenerateSignature(string url, Dictionary<string, object> queryParamMap, string clientSecret)
    {
        return GenerateSignature(url, queryParamMap, null, clientSecret);
    }

    public static string GenerateSignature(string url, string clientSecret)
    {
        return GenerateSignature(url, null, null, clientSecret);
    }

    private static string BuildSignatureString(string url, Dictionary<string, object> queryParamMap, string bodyJSONString)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.Append(url);

        if (queryParamMap != null && queryParamMap.Any())
        {
            // Sorting makes the signed string independent of the dictionary's insertion order.
            var sortedQueryParams = new SortedDictionary<string, object>(queryParamMap);
            foreach (var param in sortedQueryParams)
            {
                string key = param.Key;
                // A null value renders as empty text, giving key= in the output.
                string value = param.Value?.ToString();

                // Adiciona & antes de cada parâmetro
                stringBuilder.Append("&");
                stringBuilder.Append($"{key}={value}");
            }
        }

        // Adiciona o corpo da requisição com & se estiver presente
        if (!string.IsNullOrWhiteSpace(bodyJSONString))
        {
            // For example, URL U, params {b:2, a:1} and body {"x":1} give U&a=1&b=2&{"x":1}; a
            // blank or whitespace-only body adds nothing.
            stringBuilder.Append("&");
            stringBuilder.Append($"{bodyJSONString}");
        }

        return stringBuilder.ToString();
    }

    private static string ComputeHmacSha256Signature(string key, string data)
    {
        try
        {
            // Key and data are both UTF-8 encoded; the 32-byte hash always Base64-encodes to 44
            // characters.
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
            byte[] hashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
            return Convert.ToBase64String(hashBytes);
        }
        catch (ArgumentException ex)
        {
            // Hashing failures are rethrown as InvalidOperationException, with the original kept
            // as the inner exception.
            throw new InvalidOperationException("Chave inválida", ex);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Erro ao gerar assinatura HMAC-SHA256", ex);
        }
    }

    public static bool VerifySignature(string signatureToVerify, string url, Dictionary<string, object> queryParamMap, string bodyJSONString, string clientSecret)
    {
        string generatedSignature = GenerateSignature(url, queryParamMap, bodyJSONString, clientSecret);
        // Ordinal comparison makes the match exact and case-sensitive, as Base64 text requires.
        return string.Equals(generatedSignature, signatureToVerify, StringComparison.Ordinal);
    }
}
