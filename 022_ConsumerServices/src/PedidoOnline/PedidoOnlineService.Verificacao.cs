/*
 * Decides whether online-order integration counts as online for this machine, and persists that in
 * the machine's APPDELIVERYCONFIG row. It initializes each present integration in a fixed order
 * (MeldaNia asynchronously, then IFood, ApiTerceiro, Didi and Keeta) and collects their problems
 * into one response. The row is marked online when any integration reports Ready or any
 * initialization returned an exception. Error messages accumulate across integrations, but the
 * Exception property holds only the last one assigned.
 */
using Consumer.Common.Versoes;
using Consumer.CommonObjects.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline
{

    public partial class PedidoOnlineService : ServiceContext
    {
        public async Task<SingleResponse<bool>> VerificarServicoPedidoOnlineAsync(bool verificacaoInicioConsumer)
        {
            // Starts as a failure; only the online branch sets Success and Model to true. The
            // context is disposed when the method returns.
            SingleResponse<bool> response = new SingleResponse<bool>() { Success = false };
            using ConsumerContext context = new ConsumerContext(Settings.Conexao);

            // The row is looked up by this machine's hardware identifier. Without a row, nothing
            // is saved and the failed default response is returned.
            APPDELIVERYCONFIG? appDliveryConfig = context.APPDELIVERYCONFIG.PesquisarPorMaquinaId(Settings.SerialHDeCPUeMAC);
            if (appDliveryConfig is not null)
            {
                //Caso entre nessa validação significa q o Consumer foi reiniciado após ter sido colocado para parar integração App Delivery
                if (verificacaoInicioConsumer && !appDliveryConfig.INICIARONLINE.ToBoolean())
                {
                    // The stored flag is cleared and the method returns before any integration is
                    // initialized.
                    appDliveryConfig.ONLINE = false;
                    context.SaveChanges();
                    return response;
                }

                // Stays null when MeldaNia is absent; the null-conditional checks in
                // erroInicializarAnyIntegracao rely on that.
                SingleResponse<bool> responseMeldaNia = null;

                if (MeldaNia != null)
                {
                    responseMeldaNia = await MeldaNia.InicializarServicoAsync();
                    // A successful call that still leaves the integration not ready is reported
                    // only if it has an error message, and the exception's messages are preferred
                    // over ErrorMessage. A failed call is reported only when its exception has a
                    // non-empty message, so a failure without an exception adds nothing.
                    if (responseMeldaNia.Success)
                    {
                        if (!MeldaNia.Ready && !string.IsNullOrEmpty(responseMeldaNia.ErrorMessage))
                        {
                            if (responseMeldaNia.Exception is not null)
                            {
                                response.Exception = responseMeldaNia.Exception;
                                response.ErrorMessages.AddRange(responseMeldaNia.Exception.Messages());
                            }
                            else
                            {
                                response.ErrorMessages.Add(responseMeldaNia.ErrorMessage);
                            }
                        }
                    }
                    else if (responseMeldaNia.Exception?.Message.Length > 0)
                    {
                        response.Exception = responseMeldaNia.Exception;
                        response.ErrorMessages.AddRange(responseMeldaNia.Exception.Messages());
                    }
                }

                // Same reporting pattern as MeldaNia, with a synchronous initialization call.
                ExecutionResponse responseIntegracaoIfood = null;
                if (IFood != null)
                {
                    responseIntegracaoIfood = IFood.InicializarServico();
                    if (responseIntegracaoIfood.Success)
                    {
                        if (!IFood.Ready && !string.IsNullOrEmpty(responseIntegracaoIfood.ErrorMessage))
                        {
                            if (responseIntegracaoIfood.Exception is not null)
                            {
                                response.Exception = responseIntegracaoIfood.Exception;
                                response.ErrorMessages.AddRange(responseIntegracaoIfood.Exception.Messages());
                            }
                            else
                            {
                                response.ErrorMessages.Add(responseIntegracaoIfood.ErrorMessage);
                            }
                        }
                    }
                    else if (responseIntegracaoIfood.Exception?.Message.Length > 0)
                    {
                        response.Exception = responseIntegracaoIfood.Exception;
                        response.ErrorMessages.AddRange(responseIntegracaoIfood.Exception.Messages());
                    }
                }

                ExecutionResponse responseIntegracaoApiTerceiro = null;
                if (ApiTerceiro != null)
                {
                    responseIntegracaoApiTerceiro = ApiTerceiro.InicializarServico();
                    if (responseIntegracaoApiTerceiro.Success)
                    {
                        if (!ApiTerceiro.Ready && !string.IsNullOrEmpty(responseIntegracaoApiTerceiro.ErrorMessage))
                        {
                            if (responseIntegracaoApiTerceiro.Exception is not null)
                            {
                                response.Exception = responseIntegracaoApiTerceiro.Exception;
                                response.ErrorMessages.AddRange(responseIntegracaoApiTerceiro.Exception.Messages());
                            }
                            else
                            {
                                response.ErrorMessages.Add(responseIntegracaoApiTerceiro.ErrorMessage);
                            }
                        }
                    }
                    else if (responseIntegracaoApiTerceiro.Exception?.Message.Length > 0)
                    {
                        response.Exception = responseIntegracaoApiTerceiro.Exception;
                        response.ErrorMessages.AddRange(responseIntegracaoApiTerceiro.Exception.Messages());
                    }
                }

                ExecutionResponse responseIntegracaoDidi = null;
                if (Didi != null)
                {
                    responseIntegracaoDidi = Didi.InicializarServico();
                    if (responseIntegracaoDidi.Success)
                    {
                        if (!Didi.Ready && !string.IsNullOrEmpty(responseIntegracaoDidi.ErrorMessage))
                        {
                            if (responseIntegracaoDidi.Exception is not null)
                            {
                                response.Exception = responseIntegracaoDidi.Exception;
                                response.ErrorMessages.AddRange(responseIntegracaoDidi.Exception.Messages());
                            }
                            else
                            {
                                response.ErrorMessages.Add(responseIntegracaoDidi.ErrorMessage);
                            }
                        }
                    }
                    else if (responseIntegracaoDidi.Exception?.Message.Length > 0)
                    {
                        response.Exception = responseIntegracaoDidi.Exception;
                        response.ErrorMessages.AddRange(responseIntegracaoDidi.Exception.Messages());
                    }
                }

                ExecutionResponse responseIntegracaoKeeta = null;
                if (Keeta != null)
                {
                    responseIntegracaoKeeta = Keeta.InicializarServico();
                    // This block reports on a failed call rather than on a successful one. When
                    // the integration is not ready, the exception's messages are used if present,
                    // otherwise a non-empty ErrorMessage, such as the premium-only message. On a
                    // successful call, only a non-empty exception is copied.
                    if (!responseIntegracaoKeeta.Success)
                    {
                        if (!Keeta.Ready)
                        {
                            if (responseIntegracaoKeeta.Exception is not null)
                            {
                                response.Exception = responseIntegracaoKeeta.Exception;
                                response.ErrorMessages.AddRange(responseIntegracaoKeeta.Exception.Messages());
                            }
                            else if (!string.IsNullOrEmpty(responseIntegracaoKeeta.ErrorMessage))
                            {
                                response.ErrorMessages.Add(responseIntegracaoKeeta.ErrorMessage);
                            }
                        }
                    }
                    else if (responseIntegracaoKeeta.Exception?.Message.Length > 0)
                    {
                        response.Exception = responseIntegracaoKeeta.Exception;
                        response.ErrorMessages.AddRange(responseIntegracaoKeeta.Exception.Messages());
                    }
                }
                // An absent integration counts as not ready, so the result is true when at least
                // one present integration reports Ready.
                bool servicoIntegracaoPedidoOnlineDisponivel =
                    (MeldaNia?.Ready ?? false)
                    || (IFood?.Ready ?? false)
                    || (ApiTerceiro?.Ready ?? false)
                    || (Didi?.Ready ?? false)
                    || (Keeta?.Ready ?? false);

                // True when any initialization response, including a failed one, carried an
                // exception.
                bool erroInicializarAnyIntegracao =
                    responseMeldaNia?.Exception is not null
                    || responseIntegracaoIfood?.Exception is not null
                    || responseIntegracaoApiTerceiro?.Exception is not null
                    || responseIntegracaoDidi?.Exception is not null
                    || responseIntegracaoKeeta?.Exception is not null;

                //Mesmo que o serviço do meldania não tenha inicializado, caso alguma outra plataforma tenha, considera online
                if (servicoIntegracaoPedidoOnlineDisponivel || erroInicializarAnyIntegracao)
                {
                    // The row is marked online and the response succeeds, while any collected
                    // messages are still returned. For example, if no integration is ready but
                    // Didi returned an exception, ONLINE becomes true and Didi's messages go back
                    // with Success true.
                    appDliveryConfig.ONLINE = true;
                    context.SaveChanges();
                    response.Success = true;
                    response.Model = true;
                    return response;
                }
                else
                {
                    // No integration is ready and none threw, so the row is marked offline. The
                    // response stays a failure, carrying any messages collected above.
                    appDliveryConfig.ONLINE = false;
                    context.SaveChanges();
                    return response;
                }
            }

            return response;
        }
    }

}
