/*
 * Registers a cache item that depends on the fbconfig.json file. When the file changes, the
 * removal callback unloads the AppDomain. inicioLeitura is the moment the file was read, so a
 * write after that read but before this insert still counts as a change.
 */
using System;
using System.Web;
using System.Web.Caching;
using Consumer.Common.Mobile;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Descarrega o AppDomain quando o fbconfig.json muda, forçando nova inicialização
  /// para aplicar a nova connection string.
  /// </summary>
  public static class MonitoramentoFbConfig
  {
    private const String ChaveCache = "MonitoramentoFbConfig";

    public static void Iniciar(DateTime inicioLeitura)
    {
      try
      {
        // NotRemovable keeps memory pressure from evicting the item, so in practice the file
        // dependency is what removes it.
        HttpRuntime.Cache.Insert(ChaveCache,
                                 FbConfigMobile.Path,
                                 CriarDependencia(inicioLeitura),
                                 Cache.NoAbsoluteExpiration,
                                 Cache.NoSlidingExpiration,
                                 CacheItemPriority.NotRemovable,
                                 AoRemoverDoCache);
      }
      catch (Exception ex)
      {
        // On failure the error is only logged, and changes to the file are then not watched.
        ObservabilidadeMobile.RegistrarErro(ex, ChaveCache);
      }
    }

    private static CacheDependency CriarDependencia(DateTime inicioLeitura)
    {
      // With a start time, a file stamped later than that time counts as already changed; a future
      // timestamp would otherwise unload the AppDomain on every start.
      if (System.IO.File.Exists(FbConfigMobile.Path)
          && System.IO.File.GetLastWriteTime(FbConfigMobile.Path) > DateTime.Now)
      {
        return new CacheDependency(FbConfigMobile.Path);
      }

      return new CacheDependency(FbConfigMobile.Path, inicioLeitura);
    }

    private static void AoRemoverDoCache(String chave, Object valor, CacheItemRemovedReason motivo)
    {
      // Other removal reasons, such as explicit removal, do not restart.
      if (motivo == CacheItemRemovedReason.DependencyChanged)
        HttpRuntime.UnloadAppDomain();
    }
  }
}
