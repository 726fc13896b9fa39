using System;
using System.Web;
using Consumer.Logs.Observability;
using Consumer.Services.V20;
using Consumer.Utils.Extensions.Logging;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Observações de uso do Smart Delivery gravadas pelo CustomObservability. Telemetria que
  /// falha nunca derruba a entrada no delivery.
  /// </summary>
  public static class TelemetriaSmartDelivery
  {
    private const string EVENTO_ACESSO = "Acesso";
    public const string VERSAO_V1 = "v1";
    public const string VERSAO_V2 = "v2";

    private const string DISPOSITIVO_CELULAR = "Celular";
    private const string DISPOSITIVO_COMPUTADOR = "Computador";

    private const string CHAVE_SESSAO_ACESSO_REGISTRADO = "SmartDeliveryAcessoRegistrado";
    private const string CHAVE_SESSAO_ORIGEM = "SmartDeliveryOrigem";

    private const string TEMPLATE =
      "SmartDelivery {SmartDeliveryEvento} {SmartDeliveryVersao} pela origem "
        + "{SmartDeliveryOrigem} - cliente {ClienteCodigo}, usuário {SmartDeliveryUsuario}, "
        + "dispositivo {SmartDeliveryDispositivo}";

    /// <summary>
    /// Guarda na sessão a origem informada, quando válida, para os acessos seguintes da visita.
    /// </summary>
    public static void LembrarOrigem(HttpContextBase contexto, string origem)
    {
      try
      {
        // Invalid origins are dropped so the stored value is always one the origins list accepts.
        if (contexto.Session != null && CALVONO.Common.SmartDeliveryOrigens.Valida(origem))
          contexto.Session[CHAVE_SESSAO_ORIGEM] = origem;
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Uma observação por usuário e versão em cada sessão do navegador, para que o dado seja
    /// contagem e não série temporal.
    /// </summary>
    public static void RegistrarAcesso(HttpContextBase contexto, AppUserComanda usuario, string versao = VERSAO_V1)
    {
      try
      {
        var codigoUsuario = usuario.CodigoUsuario;
        // Key includes version and user, for example "SmartDeliveryAcessoRegistrado_v2_15", so
        // each pair logs once per session.
        var chaveSessao = $"{CHAVE_SESSAO_ACESSO_REGISTRADO}_{versao}_{codigoUsuario}";

        // Without session state nothing is logged, because repeats could not be suppressed.
        if (contexto.Session == null || contexto.Session[chaveSessao] != null)
          return;

        var origem = ObterOrigem(contexto);
        var codigoCliente = LerCodigoCliente();
        var dispositivo = contexto.Request.Browser?.IsMobileDevice == true
                            ? DISPOSITIVO_CELULAR
                            : DISPOSITIVO_COMPUTADOR;

        CustomObservability.LogInformation(TEMPLATE,
                                           EVENTO_ACESSO,
                                           versao,
                                           origem,
                                           codigoCliente,
                                           codigoUsuario,
                                           dispositivo);

        // Set only after logging succeeds; a failed log is retried on the next access.
        contexto.Session[chaveSessao] = true;
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Origem guardada na visita; sem ela, distingue o acesso embutido no PDV da entrada
    /// direta pelo MobileWeb.
    /// </summary>
    private static string ObterOrigem(HttpContextBase contexto)
    {
      var origemVisita = contexto.Session?[CHAVE_SESSAO_ORIGEM] as string;
      if (origemVisita != null)
        return origemVisita;

      return SdHostPdv.EstaEmbutido(contexto.Request) ? "PdvEmbutido" : "MobileWeb";
    }

    private static int? LerCodigoCliente()
    {
      try
      {
        // A null license or failure gives a null client code instead of losing the event.
        return ConfiguracaoFlyweight
          .GetLicencaConfig(false)
          ?.CodigoClienteGestor;
      }
      catch (Exception ex)
      {
        App_Code.AppFacade.Logger?.WriteException(ex);
        return null;
      }
    }
  }
}
