using System;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Endereço de retorno após um POST recusado: o caminho do Referer quando ele é do mesmo
  /// site e não começa por "//"; caso contrário, a URL padrão.
  /// </summary>
  public static class UrlRetornoFormulario
  {
    public static String Obter(String referer, Uri urlRequisicao, String urlPadrao)
    {
      // A missing, relative or malformed Referer falls back to the default URL.
      if (urlRequisicao == null || !Uri.TryCreate(referer, UriKind.Absolute, out var refererUri))
        return urlPadrao;

      var mesmoSite = Uri.Compare(refererUri, urlRequisicao,
                                  UriComponents.SchemeAndServer, UriFormat.SafeUnescaped,
                                  StringComparison.OrdinalIgnoreCase) == 0;
      // A path starting with "//" would be read by the browser as a protocol-relative address to
      // another host, so it is refused.
      var semDuploVoltaNaOrigem = !refererUri.PathAndQuery.StartsWith("//", StringComparison.Ordinal);

      return mesmoSite && semDuploVoltaNaOrigem ? refererUri.PathAndQuery : urlPadrao;
    }
  }
}
