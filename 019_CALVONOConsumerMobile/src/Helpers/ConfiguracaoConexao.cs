using System;
using System.Web;
using Consumer.Common.Mobile;
using Newtonsoft.Json;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Localiza e lê o fbconfig.json da aplicação Mobile e mantém em memória a configuração
  /// de conexão aplicada e a connection string derivada dela.
  /// </summary>
  public static class ConfiguracaoConexao
  {
    /// <summary>
    /// Null until a successful read is applied; volatile so every request thread sees the config
    /// published by Aplicar.
    /// </summary>
    private static volatile ConexaoConfig? _atual;

    /// <summary>
    /// Cleared by Aplicar, so a new configuration never serves a connection string built from the
    /// old one.
    /// </summary>
    private static volatile string? _connStringCache;

    /// <summary>
    /// Connection string desta máquina (variável de ambiente ConnectionStrings__FirebirdConnection);
    /// quando definida, vale no lugar da montada a partir do fbconfig.json.
    /// </summary>
    private static readonly string? _connStringAmbiente = Environment.GetEnvironmentVariable("ConnectionStrings__FirebirdConnection");

    public static ConexaoConfig? Atual => _atual;

    /// <summary>
    /// Connection string montada a partir da configuração aplicada. Lança
    /// ConexaoNaoConfiguradaException quando o fbconfig.json está ausente ou inválido.
    /// </summary>
    public static string ConnectionString
    {
      get
      {
        if (!string.IsNullOrWhiteSpace(_connStringAmbiente))
          return _connStringAmbiente!;

        // Read once into a local so the null check and the return see the same value even if
        // Aplicar runs meanwhile.
        var cache = _connStringCache;
        if (cache != null)
          return cache;

        var config = _atual;
        if (config == null)
          throw new ConexaoNaoConfiguradaException("fbconfig.json ausente ou inválido no início da aplicação");

        // Two threads may both build it on first use; both write an equal string, so the race only
        // costs a repeated build.
        var connString = MontarConnString(config);
        if (string.IsNullOrWhiteSpace(connString))
          throw new ConexaoNaoConfiguradaException("não foi possível montar a connection string a partir do fbconfig.json");

        _connStringCache = connString;
        return connString;
      }
    }

    public static bool EstaValida()
      => _atual != null || !string.IsNullOrWhiteSpace(_connStringAmbiente);

    /// <summary>
    /// Sem configuração aplicada, relê o arquivo e descarrega o AppDomain quando ele
    /// passou a ser lido com sucesso, para que a aplicação reinicie com a nova conexão.
    /// </summary>
    public static void ReiniciarSeArquivoDisponivel()
    {
      // With a config already applied, the file watcher handles changes, so there is nothing to
      // retry here.
      if (EstaValida())
        return;

      var leitura = LerFbConfig();
      // Unloading restarts the application so startup reads the file again and applies the new
      // connection.
      if (leitura.Resultado == ResultadoLeituraFbConfig.Sucesso)
        HttpRuntime.UnloadAppDomain();
    }

    public static void Aplicar(ConexaoConfig configuracao)
    {
      _atual = configuracao;
      // Must follow the assignment: clearing first could let a reader cache a string from the old
      // config between the two writes.
      _connStringCache = null;
    }

    public static string MontarConnString(ConexaoConfig configuracao)
    {
      return ContextHelper.MontarConnString(configuracao.Server,
                                            configuracao.Database,
                                            configuracao.Instance,
                                            configuracao.UsePool);
    }

    public static LeituraFbConfig Carregar()
    {
      var leitura = LerFbConfig();
      // Only a successful read replaces the current config; a missing or invalid file keeps
      // whatever was applied.
      if (leitura.Resultado == ResultadoLeituraFbConfig.Sucesso)
        Aplicar(leitura.Configuracao!);

      return leitura;
    }

    public static LeituraFbConfig LerFbConfig()
        => LerFbConfig(FbConfigMobile.Path);

    public static LeituraFbConfig LerFbConfig(string caminhoArquivo)
    {
      // A missing file is reported separately from an unreadable one so startup can tell "not
      // configured" from "broken".
      if (!System.IO.File.Exists(caminhoArquivo))
        return new LeituraFbConfig(ResultadoLeituraFbConfig.ArquivoInexistente, null, null);

      FbConfigMobile? arquivo;

      try
      {
        arquivo = JsonConvert.DeserializeObject<FbConfigMobile>(System.IO.File.ReadAllText(caminhoArquivo));
      }
      catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is JsonException)
      {
        return new LeituraFbConfig(ResultadoLeituraFbConfig.ArquivoInvalido, null, $"Não foi possível ler o arquivo {caminhoArquivo}: {ex.Message}");
      }

      // A file that deserializes to null (for example the literal "null") or lacks server or
      // database is rejected.
      if (arquivo == null || string.IsNullOrWhiteSpace(arquivo.server) || string.IsNullOrWhiteSpace(arquivo.database))
        return new LeituraFbConfig(ResultadoLeituraFbConfig.ArquivoInvalido, null, $"O arquivo {caminhoArquivo} não possui os campos obrigatórios 'server' e 'database'.");

      var configuracao = new ConexaoConfig
      {
        Server = arquivo.server,
        Database = arquivo.database,
        Instance = string.IsNullOrWhiteSpace(arquivo.instance) ? "Default" : arquivo.instance,
        UsePool = arquivo.usepool
      };

      if (!ContextHelper.InstanciaReconhecida(configuracao.Instance))
        return new LeituraFbConfig(ResultadoLeituraFbConfig.ArquivoInvalido, null, $"O arquivo {caminhoArquivo} traz a instância '{configuracao.Instance}', que não é reconhecida.");

      return new LeituraFbConfig(ResultadoLeituraFbConfig.Sucesso, configuracao, null);
    }

    /// <summary>
    /// Regrava o fbconfig.json com a configuração informada.
    /// </summary>
    /// <returns>False quando o arquivo não pode ser gravado.</returns>
    public static bool RegravarFbConfig(ConexaoConfig configuracao)
    {
      try
      {
        var arquivo = new FbConfigMobile
        {
          server = configuracao.Server,
          database = configuracao.Database,
          instance = configuracao.Instance,
          usepool = configuracao.UsePool
        };

        System.IO.File.WriteAllText(FbConfigMobile.Path, JsonConvert.SerializeObject(arquivo));
        return true;
      }
      catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
