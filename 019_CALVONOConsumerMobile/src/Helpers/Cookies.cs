using System;
using System.Web;
using Newtonsoft.Json;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Cookies da aplicação lidos e gravados na requisição corrente.
  /// </summary>
  public static class Cookies
  {
    private const string NomeCulture = "Culture";

    /// <summary>
    /// A cultura guardada em JSON no cookie "Culture"; null quando o cookie não existe. Um
    /// conteúdo que não é JSON válido lança JsonException.
    /// </summary>
    public static CookieCulture Culture
    {
      get
      {
        var cookie = HttpContext.Current.Request.Cookies[NomeCulture];
        if (cookie == null || string.IsNullOrEmpty(cookie.Value))
          return null;

        return JsonConvert.DeserializeObject<CookieCulture>(HttpUtility.UrlDecode(cookie.Value));
      }
      set
      {
        var cookie = new HttpCookie(NomeCulture, HttpUtility.UrlEncode(JsonConvert.SerializeObject(value)))
        {
          Path = "/",
          Expires = DateTime.Now.AddYears(1)
        };
        HttpContext.Current.Response.Cookies.Set(cookie);
      }
    }
  }
}
