using Microsoft.AspNetCore.Http;

namespace ComandaApp.Api.Extensions;

public static class ClientMachineExtensions
{
    /// <summary>
    /// Checks X-Forwarded-For, X-Real-IP, CF-Connecting-IP, then the socket address; an empty or
    /// "unknown" value moves to the next source.
    /// </summary>
    public static string GetIP(this HttpContext httpContext)
    {
        // Verifica se está atrás de proxy reverso (Cloudflare, Nginx, etc.)
        var ip = httpContext.Request.Headers["X-Forwarded-For"].FirstOrDefault();
    
        if (string.IsNullOrEmpty(ip) || ip.Equals("unknown", StringComparison.CurrentCultureIgnoreCase))
        {
            ip = httpContext.Request.Headers["X-Real-IP"].FirstOrDefault();
        }

        if (string.IsNullOrEmpty(ip) || ip.Equals("unknown", StringComparison.CurrentCultureIgnoreCase))
        {
            ip = httpContext.Request.Headers["CF-Connecting-IP"].FirstOrDefault();
        }

        // Fallback para IP de conexão direta
        if (string.IsNullOrEmpty(ip) || ip.Equals("unknown", StringComparison.CurrentCultureIgnoreCase))
        {
            ip = httpContext.Connection.RemoteIpAddress?.ToString();
        }

        // Mantém apenas a parte antes do primeiro ':' quando não há '::'
        if (!string.IsNullOrEmpty(ip) && ip.Contains(':') && !ip.Contains("::"))
        {
            ip = ip.Split(':')[0];
        }

        return ip ?? "IP_NAO_IDENTIFICADO";
    }
}
