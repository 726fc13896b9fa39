/*
 * Runs the start-up and periodic check of online ordering. When configured, it turns on automatic
 * iFood cancellation. It then decides from this machine's APPDELIVERYCONFIG whether the
 * establishment is open, and either closes it locally or updates iFood merchant availability.
 * VerificaStatusAtendimentoDosSistemasDeIfood feeds VerificaPeriodoSemAtendimentoIfood, whose
 * returned message also decides which availability is sent to iFood. Each step opens its own
 * short-lived ConsumerContext from Settings.Conexao. RemoveIntegracaoIfoodV1 logs and then clears
 * the stored version 1 credentials.
 */
namespace Consumer.Services.PedidoOnline
{
    using System;
    using System.Threading.Tasks;
    using Consumer.CommonObjects.Responses;
    using Consumer.Utils.Extensions.Logging;
    using Consumer.Services.PedidoOnline.Integracoes.Providers;
    using Consumer.Resources.Services;
    using Consumer.Services.Config;
    using Consumer.Services.Pedido;
    using CALVONO.Common;
    using CALVONO.Common.Extensions;
    using CALVONO.Consumer.Data.Context;
    using CALVONO.Consumer.Data.Entities;
    using FirebirdSql.Data.FirebirdClient;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.ServiceModel;
    using Consumer.CommonObjects.Logging;

    /// <summary>
    /// Inicializacao e encerramento do servico e dos providers de integracao da PedidoOnlineService.
    /// </summary>
    public partial class PedidoOnlineService : ServiceContext
    {
        /// <summary>
        /// Model is true when all checks ran without an exception. It is false when Settings is
        /// null or an exception was caught, and ErrorMessage is set in the exception case.
        /// </summary>
        public async Task<SingleResponse<bool>> VerificaInicializarPedidosOnline(bool verificacaoInicioConsumer)
        {
            var result = new SingleResponse<bool>();

            IFoodDHIntegracaoService servicoIfood = null;

            if (Settings != null)
            {
                // Task.Yield returns control to the caller first, so the database and iFood work
                // continues asynchronously.
                await Task.Yield();
                try
                {
                    using (var db = new ConsumerContext(Settings.Conexao))
                    {
                        var configuracaoService = new ConfiguracaoService(this.Logger, db);

                        var ativarCancelamentoAutomatico = Settings.IFoodAtivarCancelamentoAutomatico;

                        // servicoIfood is set only when automatic cancellation is on and the
                        // integration is version 2. Otherwise it stays null and the whole
                        // availability block below is skipped.
                        if (ativarCancelamentoAutomatico)
                        {
                            var autoCancelFilaCozinha = Settings.IFoodDesativarAutoCancelarFilaCozinha;
                            var autoCancelFinalizados = Settings.IFoodDesativarAutoCancelarPedidosFinalizados;

                            Bloco.SetCancelamentoPedidoAutomatico(autoCancelFilaCozinha, autoCancelFinalizados);

                            if (ConfiguracaoIntegracaoIfood.IntegracaoIfoodV2)
                            {
                                servicoIfood = IFood;
                                Bloco.InicializarCancelamentoPedidoAutomatico(servicoIfood, ativarCancelamentoAutomatico);
                            }
                            else
                            {
                                Logger?.WriteAlert($"A integração do ifood está na versão 1 e o cancelamento automático de pedidos não está disponível. Essa integração deve ser reprocessada para versão 2 do ifood.");
                            }
                        }
                    }

                    var (statusAtendimento, estabelecimentoFechado) = VerificaStatusAtendimentoDosSistemasDeIfood(verificacaoInicioConsumer);
                    // The check runs only when servicoIfood is set and either the computed state
                    // matches Settings.EstaFechado or the service is attending. Example: at
                    // start-up with ONLINE true, INICIARONLINE false and EstaFechado false,
                    // estabelecimentoFechado is true and statusAtendimento is true. The check runs
                    // and returns a close.
                    var ehParaVerificarDisponibilidadeIfood = servicoIfood is not null && ((estabelecimentoFechado == Settings.EstaFechado) || statusAtendimento);

                    if (ehParaVerificarDisponibilidadeIfood)
                    {
                        var (fecharEstabelecimento, mensagemFechamento, motivoClosed) = VerificaPeriodoSemAtendimentoIfood(servicoIfood, verificacaoInicioConsumer, estabelecimentoFechado);

                        if (fecharEstabelecimento)
                        {
                            using var db = new ConsumerContext(Settings.Conexao);

                            var configuracoesService = new ConfiguracaoService(Logger, db);

                            // Settings.EstaFechado is set before saving so this instance sees the
                            // closed state at once. The results of Salvar are discarded.
                            Settings.EstaFechado = true;
                            _ = configuracoesService.Salvar(ParametrosEnum.ItemFechado, Settings.EstaFechado);

                            if (!string.IsNullOrWhiteSpace(mensagemFechamento))
                            {
                                _ = configuracoesService.Salvar(ParametrosEnum.MensagemFechamento, mensagemFechamento);
                            }

                            if (!string.IsNullOrWhiteSpace(motivoClosed))
                            {
                                _ = configuracoesService.Salvar(ParametrosEnum.MotivoFechamento, motivoClosed);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(mensagemFechamento) && ConfiguracaoIntegracaoIfood.IntegracaoIfoodV2)
                        {
                            // A non-blank message means open, so the store is marked available on
                            // iFood. A failed update raises the alert only while the service is
                            // attending.
                            var success = servicoIfood.IfoodMerchantsAvailablesAtualizarStatus(true);
                            if (success)
                            {
                                Logger?.WriteInfo(IntegracaoIfoodResources.AtualizacaoStatusAtendimentoDisponivel);
                            }
                            else if (statusAtendimento)
                            {
                                Logger?.WriteAlert(IntegracaoIfoodResources.ImpossivelAtualizarStatus +
                                    IntegracaoIfoodResources.VerifiqueInformacoesMerchantID +
                                    IntegracaoIfoodResources.VerifiqueInformacoesToken +
                                    Environment.NewLine + Environment.NewLine +
                                    IntegracaoIfoodResources.CasoProblemaPersista);
                            }
                        }
                        else if (string.IsNullOrWhiteSpace(mensagemFechamento) && ConfiguracaoIntegracaoIfood.IntegracaoIfoodV2)
                        {
                            // A blank message means the establishment is already closed locally,
                            // so the store is marked unavailable on iFood.
                            var success = servicoIfood.IfoodMerchantsAvailablesAtualizarStatus(false);
                            if (success)
                            {
                                Logger?.WriteInfo(IntegracaoIfoodResources.AtualizacaoStatusAtendimentoIndisponivel);
                            }
                            else if (statusAtendimento)
                            {
                                Logger?.WriteAlert(IntegracaoIfoodResources.ImpossivelAtualizarStatus +
                                    IntegracaoIfoodResources.VerifiqueInformacoesMerchantID +
                                    IntegracaoIfoodResources.VerifiqueInformacoesToken +
                                    Environment.NewLine + Environment.NewLine +
                                    IntegracaoIfoodResources.CasoProblemaPersista);
                            }
                        }
                    }

                    result.Model = true;
                    return result;
                }
                catch (FaultException<BusinessExceptionDetail> ex)
                {
                    // Business faults report their detail message as an alert without logging the
                    // full exception.
                    result.ErrorMessage = ex.Detail.Mensagem;
                    this.Logger?.WriteAlert(result.ErrorMessage);
                }
                catch (Exception ex)
                {
                    result.ErrorMessage = ex.GetInnerMostExceptionMessage();
                    this.Logger?.WriteAlert(result.ErrorMessage);
                    this.Logger?.WriteException(ex);
                }
            }
            // This point is reached when Settings is null or after either catch.
            result.Model = false;

            return result;
        }

        /// <summary>
        /// Reads this machine's online-order service (APPDELIVERYCONFIG). statusAtendimento is true
        /// while the service is attending (ONLINE). The establishment counts as closed while the
        /// service is off or, at a Consumer start-up, when it is not set to start online.
        /// </summary>
        private (bool statusAtendimento, bool estabelecimentoFechado) VerificaStatusAtendimentoDosSistemasDeIfood(bool verificacaoInicioConsumer)
        {
            // A missing config row counts as not attending. At start-up the closed state comes
            // from INICIARONLINE rather than ONLINE, so an unset start-online flag closes the
            // establishment even while it is attending.
            using var db = new ConsumerContext(Settings.Conexao);

            var appDeliveryConfig = db.APPDELIVERYCONFIG.PesquisarPorMaquinaId(Settings.SerialHDeCPUeMAC);
            var statusAtendimento = appDeliveryConfig?.ONLINE ?? false;
            var estabelecimentoFechado = verificacaoInicioConsumer ? !(appDeliveryConfig?.INICIARONLINE ?? false) : !statusAtendimento;

            return (statusAtendimento, estabelecimentoFechado);
        }

        /// <summary>
        /// What a period without service means for iFood. Open: the availability text comes back
        /// as the message (store available on iFood). Closed while the local flag is still open:
        /// close locally, with a message and a reason. Already closed locally: a blank message
        /// (store unavailable on iFood).
        /// </summary>
        private (bool fecharEstabelecimento, string mensagemFechamento, string motivoClosed) VerificaPeriodoSemAtendimentoIfood(IFoodDHIntegracaoService servicoIfood, bool verificacaoInicioConsumer, bool estabelecimentoFechado)
        {
            if (!estabelecimentoFechado)
            {
                return (false, IntegracaoIfoodResources.AtualizacaoStatusAtendimentoDisponivel, null);
            }

            if (Settings.EstaFechado)
            {
                return (false, null, null);
            }

            var motivo = verificacaoInicioConsumer ? "Consumer iniciado sem o atendimento de pedidos online." : "Atendimento de pedidos online desligado no Consumer.";
            // The closing message uses the provider name, and the reason text depends on whether
            // this is a start-up check.
            return (true, $"Estabelecimento fechado para pedidos do {servicoIfood.ProviderName}.", motivo);
        }

        /// <summary>
        /// The current user and merchant id are logged before they are cleared, and the password is
        /// logged only as "***". The three settings are then saved as empty strings, and the
        /// results of Salvar are ignored.
        /// </summary>
        public void RemoveIntegracaoIfoodV1(int codigoUsuario)
        {
            using (var db = new ConsumerContext(Settings.Conexao))
            {
                var configuracaoService = new ConfiguracaoService(Logger, db);

                Logger?.WriteInfo("POS iFood removido (v.1)", codigoUsuario.ToString(), "iFoodUsuario", configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.IfoodUsuario).Model);
                Logger?.WriteInfo("POS iFood removido (v.1)", codigoUsuario.ToString(), "iFoodSenha", "***");
                Logger?.WriteInfo("POS iFood removido (v.1)", codigoUsuario.ToString(), "MerchantId", configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.IfoodMerchantId).Model);

                configuracaoService.Salvar(ParametrosEnum.IfoodUsuario, string.Empty);
                configuracaoService.Salvar(ParametrosEnum.IfoodSenha, string.Empty);
                configuracaoService.Salvar(ParametrosEnum.IfoodMerchantId, string.Empty);
            }
        }

    }
}
