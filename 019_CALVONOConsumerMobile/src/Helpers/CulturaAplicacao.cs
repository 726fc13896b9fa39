/*
 * Every request calls AplicarNaRequisicaoAtual, which asks ObterCulturaCacheada for the cached
 * cultures. That method reloads from the database only when the UTC tick deadline has passed and a
 * connection exists, and it lets one thread load at a time while the others get the previous
 * cache. CarregarDoBanco builds the format and language CultureInfo objects plus the cookie
 * payload. Recarregar only moves the deadline back, so the next request does the reload.
 */
using System;
using System.Globalization;
using System.Threading;
using Consumer.Utils.Extensions.Logging;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Aplica a cultura de formatação e o idioma configurados na região da empresa e mantém
  /// o cookie de cultura atualizado. O resultado é guardado em memória por 30 minutos; após
  /// uma falha, nova leitura é tentada em 1 minuto. Falhas não interrompem a requisição.
  /// </summary>
  public static class CulturaAplicacao
  {
    private sealed class CulturaCarregada
    {
      public CultureInfo Formato { get; set; } = null!;

      public CultureInfo Idioma { get; set; } = null!;

      public CookieCulture Cookie { get; set; } = null!;
    }

    private static readonly TimeSpan ValidadeCache = TimeSpan.FromMinutes(30);

    private static readonly TimeSpan IntervaloRetentativa = TimeSpan.FromMinutes(1);

    private static volatile CulturaCarregada? _cache;

    /// <summary>
    /// Held as a long so Interlocked.Read and Exchange give atomic 64-bit access; MinValue makes
    /// the first call load at once.
    /// </summary>
    private static long _proximaLeituraTicksUtc = DateTime.MinValue.Ticks;

    /// <summary>
    /// Flag of 0 or 1; CompareExchange lets a single thread enter the load.
    /// </summary>
    private static int _carregando;

    public static void AplicarNaRequisicaoAtual()
    {
      var cultura = ObterCulturaCacheada();
      // Null means nothing has loaded yet or the region has no interface culture, and the thread
      // keeps its current cultures.
      if (cultura == null)
        return;

      Thread.CurrentThread.CurrentCulture = cultura.Formato;
      Thread.CurrentThread.CurrentUICulture = cultura.Idioma;
      AtualizarCookieQuandoDivergente(cultura.Cookie);
    }

    /// <summary>
    /// The next request reads the region culture from the database again.
    /// </summary>
    public static void Recarregar()
    {
      Interlocked.Exchange(ref _proximaLeituraTicksUtc, DateTime.MinValue.Ticks);
    }

    private static CulturaCarregada? ObterCulturaCacheada()
    {
      var agoraUtc = DateTime.UtcNow;
      // Example: a load at 10:00 UTC sets the deadline to 10:30, so requests before then return
      // the cache without touching the database.
      if (agoraUtc.Ticks < Interlocked.Read(ref _proximaLeituraTicksUtc))
        return _cache;

      // The deadline is not moved here, so the first request after the connection becomes valid
      // loads at once.
      if (!ConfiguracaoConexao.EstaValida())
        return _cache;

      // Another thread is loading, so this one returns the old value, possibly null, instead of
      // waiting.
      if (Interlocked.CompareExchange(ref _carregando, 1, 0) != 0)
        return _cache;

      try
      {
        // A null result is also kept for the full 30 minutes and replaces any earlier culture.
        _cache = CarregarDoBanco();
        Interlocked.Exchange(ref _proximaLeituraTicksUtc, DateTime.UtcNow.Add(ValidadeCache).Ticks);
      }
      catch (Exception ex)
      {
        // Cultura é cosmética: uma falha de leitura não pode impedir a requisição.
        Interlocked.Exchange(ref _proximaLeituraTicksUtc, DateTime.UtcNow.Add(IntervaloRetentativa).Ticks);
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
      finally
      {
        // Released in finally even when logging the failure throws.
        Interlocked.Exchange(ref _carregando, 0);
      }

      return _cache;
    }

    private static CulturaCarregada? CarregarDoBanco()
    {
      using var trans = App_Code.AppFacade.CriarContexto();
      var configRegiao = new global::Consumer.Services.Config.ConfiguracaoService(null, trans).ObterConfiguracoesRegiao();
      // Only Interface is checked; a bad culture name makes GetCultureInfo throw, and the caller
      // then retries after one minute.
      if (!configRegiao.Success || string.IsNullOrEmpty(configRegiao.Model.Interface))
        return null;

      var formatoInfo = CultureInfo.GetCultureInfo(configRegiao.Model.Formato);
      var interfaceInfo = CultureInfo.GetCultureInfo(configRegiao.Model.Interface);

      return new CulturaCarregada
      {
        Formato = formatoInfo,
        Idioma = interfaceInfo,
        Cookie = new CookieCulture
        {
          CultureInterface = configRegiao.Model.Interface,
          CultureFormat = configRegiao.Model.Formato,
          CurrencySymbol = new RegionInfo(configRegiao.Model.Formato).CurrencySymbol,
          DecimalSeparator = formatoInfo.NumberFormat.CurrencyDecimalSeparator
        }
      };
    }

    private static void AtualizarCookieQuandoDivergente(CookieCulture cookie)
    {
      CookieCulture? atual;
      try
      {
        // Cookie JSON that cannot be parsed counts as missing, so it gets overwritten.
        atual = Cookies.Culture;
      }
      catch (Newtonsoft.Json.JsonException)
      {
        atual = null;
      }

      // Currency symbol and separator derive from the format, so comparing interface and format is
      // enough.
      if (atual == null
          || atual.CultureInterface != cookie.CultureInterface
          || atual.CultureFormat != cookie.CultureFormat)
      {
        Cookies.Culture = cookie;
      }
    }
  }
}
