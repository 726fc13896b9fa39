using System;
using System.Web;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Marca por cookie que o Smart Delivery está sendo exibido embutido no PDV e, quando
  /// informado, o tema do PDV a ser usado pela tela.
  /// </summary>
  public static class SdHostPdv
  {
    private const string CookieHost = "sd-host";
    private const string ValorHostPdv = "pdv";
    private const string CookieTemaPdv = "sd-tema-pdv";

    public static void Marcar(HttpResponseBase response, string temaPdv)
    {
      // HttpOnly since only the server reads the host marker.
      response.Cookies.Add(new HttpCookie(CookieHost, ValorHostPdv) { Path = "/", HttpOnly = true });

      var tema = ConverterTema(temaPdv);
      if (tema == null)
        return;

      // Readable by scripts, unlike the host cookie, so the page can apply the theme on the
      // client.
      response.Cookies.Add(new HttpCookie(CookieTemaPdv, tema) { Path = "/", HttpOnly = false });
    }

    /// <summary>Confere o marcador de host gravado por <see cref="Marcar"/>.</summary>
    public static bool EstaEmbutido(HttpRequestBase request)
    {
      var cookie = request.Cookies[CookieHost];
      // Any other value, or a missing cookie, means direct access.
      return cookie != null && cookie.Value == ValorHostPdv;
    }

    private static string ConverterTema(string temaPdv)
    {
      if (string.Equals(temaPdv, "escuro", StringComparison.OrdinalIgnoreCase))
        return "dark";
      if (string.Equals(temaPdv, "claro", StringComparison.OrdinalIgnoreCase))
        return "light";

      // Unknown or null themes write no theme cookie, leaving any earlier one in place.
      return null;
    }
  }
}
