using System;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Consumer.Common.Logs;
using Consumer.Db.Firebird.EF.Interception;
using Consumer.Logs.Observability;
using Consumer.Resources.Mobile.Comanda.App.Shared;
using Consumer.Services.V20;
using Consumer.Utils.Extensions.Logging;
using Microsoft.Owin.Security;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Mobile.Controllers;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Inicialização e registros de observabilidade do app Mobile: início da aplicação,
  /// identificação do cliente, requisições sem conexão, tokens inválidos e erros não tratados.
  /// </summary>
  public static class ObservabilidadeMobile
  {
    /// <summary>
    /// One value per AppDomain, so events after each restart form a new session.
    /// </summary>
    private static readonly Guid IdSessao = Guid.NewGuid();

    /// <summary>
    /// 0 or 1; set with Interlocked.Exchange so exactly one thread logs.
    /// </summary>
    private static int _semConexaoRegistrado;

    /// <summary>
    /// Inicializa o CustomObservability com o contexto técnico global e passa a registrar as
    /// conexões Firebird corrompidas descartadas do pool.
    /// </summary>
    public static void Iniciar(String pastaLogLocal)
    {
      var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
      CustomObservability.Initialize("consumer-pdv-mobile",
                                     assemblyVersion,
                                     pastaLogLocal,
                                     ElasticSettings.GetUrl(Sandbox.IsSandbox),
                                     ElasticSettings.GetApiKey(Sandbox.IsSandbox),
                                     IdSessao.ToString());

      // Subscribed to a static event; Finalizar unsubscribes so an unloading AppDomain does not
      // stay referenced.
      ConexaoCorrompida.Descartada += RegistrarConexaoCorrompidaDescartada;
    }

    private static void RegistrarConexaoCorrompidaDescartada(Object sender, ConexaoDescartadaEventArgs e)
    {
      App_Code.AppFacade.Logger?.WriteAlert($"Conexão Firebird com protocolo dessincronizado descartada do pool ({e.DescartesSemAviso} descartes sem aviso desde o anterior).");
      CustomObservability.LogException(e.Erro, "Conexão Firebird com protocolo dessincronizado descartada do pool. Descartes sem aviso desde o anterior: {DescartesSemAviso}", e.DescartesSemAviso);
    }

    public static void RegistrarInicio(ResultadoLeituraFbConfig resultadoFbConfig, Boolean conexaoConfigurada)
    {
      try
      {
        // Logging failures here only go to the local logger, never stopping startup.
        CustomObservability.AddGlobalProperty("AmbienteArquitetura", Environment.Is64BitOperatingSystem ? "x64" : "x86");
        CustomObservability.AddGlobalProperty("SistemaArquiteturaProcesso", Environment.Is64BitProcess ? "x64" : "x86");
        CustomObservability.AddGlobalProperty("SistemaConexaoConfigurada", conexaoConfigurada);
        CustomObservability.AddGlobalProperty("SistemaResultadoFbConfig", resultadoFbConfig.ToString());
        CustomObservability.LogInformation("AppStarted");
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }

    public static void RegistrarIdentificacaoCliente(global::Consumer.Utils.WindowsDesktop.MachineInfo? maquina)
    {
      try
      {
        var licencas = ConfiguracaoFlyweight.GetLicencaConfig(false);

        CustomObservability.AddGlobalProperty("ClienteCodigo", licencas.CodigoClienteGestor);
        CustomObservability.AddGlobalProperty("ClienteCodigoComputador", licencas.CodigoComputadorGestor);
        CustomObservability.AddGlobalProperty("AmbienteSerialHdCompudator", maquina?.SerialHD);
        CustomObservability.LogInformation("IdentificacaoClienteRegistrada");
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Registra uma única vez por processo que uma requisição chegou sem conexão configurada.
    /// </summary>
    public static void RegistrarSemConexao(ConexaoNaoConfiguradaException excecao, String rota)
    {
      // Stays set until the process restarts, so an outage spanning many requests logs one
      // warning.
      if (Interlocked.Exchange(ref _semConexaoRegistrado, 1) == 1)
        return;

      try
      {
        CustomObservability.LogWarning("[Mobile] Requisição sem conexão em {Rota}: {Motivo}", rota, excecao.Message);
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Token antifalsificação inválido é registrado como aviso, não como erro da aplicação.
    /// </summary>
    public static void RegistrarTokenInvalido(HttpAntiForgeryException excecao, String rota)
    {
      try
      {
        CustomObservability.LogWarning("[Mobile] Token antifalsificação inválido em {Rota}: {Motivo}", rota, excecao.Message);
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Erros não tratados do app Mobile passam por aqui com stack trace; a tela genérica não
    /// expõe detalhe técnico, mas o código curto permite localizar o registro completo.
    /// </summary>
    public static String RegistrarErro(Exception excecao, String rota)
    {
      // First 8 hex characters of a fresh GUID, uppercased, for example "3F9A0C1B"; short enough
      // to read aloud, unique enough to find the log entry.
      var codigo = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

      try
      {
        CustomObservability.LogException(excecao, "[Mobile] Erro {ErrorCode} em {Rota}", codigo, rota);
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }

      return codigo;
    }

    /// <summary>
    /// Fim do ciclo do app: deixa de ouvir as conexões corrompidas e envia os eventos pendentes.
    /// </summary>
    public static void Finalizar()
    {
      ConexaoCorrompida.Descartada -= RegistrarConexaoCorrompidaDescartada;

      try
      {
        CustomObservability.Flush();
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }
  }

  /// <summary>
  /// Erro não tratado de uma action MVC: registra no Elastic e deixa o código curto em
  /// HttpContext.Items para a tela genérica. Falta de conexão e token antifalsificação
  /// inválido recebem resposta própria.
  /// </summary>
  public sealed class RegistrarErroObservabilidadeAttribute : HandleErrorAttribute
  {
    /// <summary>
    /// Chave do HttpContext.Items na qual o código curto do erro fica disponível para
    /// o controller da tela genérica, que o repassa ao ViewModel.
    /// </summary>
    public const String ItemCodigoErro = "CodigoErroObservability";

    /// <summary>
    /// 503 tells the client the service is unavailable rather than that the request failed.
    /// </summary>
    private const Int32 StatusServicoIndisponivel = 503;

    private const Int32 StatusAcessoNegado = 403;

    public override void OnException(ExceptionContext filterContext)
    {
      if (!filterContext.IsChildAction && !filterContext.ExceptionHandled
          && filterContext.Exception?.GetBaseException() is ConexaoNaoConfiguradaException semConexao)
      {
        ResponderSemConexao(filterContext, semConexao);
        return;
      }

      if (!filterContext.IsChildAction && !filterContext.ExceptionHandled
          && filterContext.Exception is HttpAntiForgeryException tokenInvalido)
      {
        ResponderTokenInvalido(filterContext, tokenInvalido);
        return;
      }

      if (filterContext.Exception != null
          && !filterContext.ExceptionHandled
          && !filterContext.IsChildAction
          && new HttpException(null, filterContext.Exception).GetHttpCode() == 500)
      {
        var rota = ObterRota(filterContext);
        var codigo = ObservabilidadeMobile.RegistrarErro(filterContext.Exception, rota);
        filterContext.HttpContext.Items[ItemCodigoErro] = codigo;
      }

      // The base class still renders the generic error view, which reads the code from Items.
      base.OnException(filterContext);
    }

    private static void ResponderSemConexao(ExceptionContext filterContext, ConexaoNaoConfiguradaException semConexao)
    {
      ObservabilidadeMobile.RegistrarSemConexao(semConexao, ObterRota(filterContext));
      // A request failing for lack of connection is also the trigger to retry the file and restart
      // if it became readable.
      ConfiguracaoConexao.ReiniciarSeArquivoDisponivel();

      var resposta = filterContext.HttpContext.Response;
      resposta.Clear();
      resposta.StatusCode = StatusServicoIndisponivel;
      // Without this IIS could replace the body with its own error page and the client would not
      // get the JSON or view.
      resposta.TrySkipIisCustomErrors = true;

      // Action AJAX devolve JSON para a tela corrente tratar, sem mudar de página.
      if (filterContext.HttpContext.Request.IsAjaxRequest())
      {
        filterContext.Result = new JsonResult
        {
          Data = new { SemConexao = true, Recarregar = true },
          JsonRequestBehavior = JsonRequestBehavior.AllowGet
        };
      }
      else
      {
        filterContext.Result = new ViewResult { ViewName = "~/Views/Shared/Error.cshtml" };
        ((ViewResult)filterContext.Result).ViewData["SemConexao"] = true;
      }

      // Marked handled so the base HandleErrorAttribute and later filters skip this exception.
      filterContext.ExceptionHandled = true;
    }

    private static void ResponderTokenInvalido(ExceptionContext filterContext, HttpAntiForgeryException tokenInvalido)
    {
      ObservabilidadeMobile.RegistrarTokenInvalido(tokenInvalido, ObterRota(filterContext));

      if (filterContext.HttpContext.Request.IsAjaxRequest())
        ResponderTokenInvalidoAjax(filterContext);
      else
        RecarregarTelaDeOrigem(filterContext);

      filterContext.ExceptionHandled = true;
    }

    private static void ResponderTokenInvalidoAjax(ExceptionContext filterContext)
    {
      var resposta = filterContext.HttpContext.Response;
      resposta.Clear();
      // 403 with JSON lets the AJAX caller reload the page to get a new token.
      resposta.StatusCode = StatusAcessoNegado;
      resposta.TrySkipIisCustomErrors = true;

      filterContext.Result = new JsonResult
      {
        Data = new { TokenInvalido = true, Recarregar = true },
        JsonRequestBehavior = JsonRequestBehavior.AllowGet
      };
    }

    /// <summary>
    /// Recarrega a tela de origem para entregar um token novo, com um aviso pedindo para
    /// repetir a ação. O retorno só usa o Referer quando ele é do mesmo site.
    /// </summary>
    private static void RecarregarTelaDeOrigem(ExceptionContext filterContext)
    {
      var contexto = filterContext.HttpContext;

      // On anonymous pages a stale auth cookie can make the form token mismatch the current
      // identity; signing out makes the reloaded page issue a matching one.
      if (contexto.Request.IsAuthenticated && PermiteAnonimo(filterContext))
        contexto.GetOwinContext().Authentication.SignOut();

      // Aviso exibido na tela recarregada.
      (filterContext.Controller as BaseController)?.Warning(ErrorRes.PaginaDesatualizada, false, 5000);

      // Fallback to the app root when the Referer is missing or rejected.
      var urlInicio = new UrlHelper(filterContext.RequestContext).Content("~/");
      var urlRetorno = UrlRetornoFormulario.Obter(contexto.Request.Headers["Referer"],
                                                  contexto.Request?.Url,
                                                  urlInicio);

      filterContext.Result = new RedirectResult(urlRetorno);
    }

    /// <summary>
    /// Indica se a action pedida, ou o seu controller, aceita acesso anônimo.
    /// </summary>
    private static Boolean PermiteAnonimo(ExceptionContext filterContext)
    {
      var actionName = filterContext.RouteData.GetRequiredString("action");
      // The action is looked up per request; a null descriptor counts as not anonymous.
      var descricaoAction = new ReflectedControllerDescriptor(filterContext.Controller.GetType()).FindAction(filterContext, actionName);

      return descricaoAction != null && (descricaoAction.IsDefined(typeof(AllowAnonymousAttribute), true)
                                         || descricaoAction.ControllerDescriptor.IsDefined(typeof(AllowAnonymousAttribute), true));
    }

    private static String ObterRota(ExceptionContext filterContext)
    {
      // Route values may be absent, giving "/" or one-sided text like "Home/".
      return $"{filterContext.RouteData.Values["controller"]}/{filterContext.RouteData.Values["action"]}";
    }
  }
}
