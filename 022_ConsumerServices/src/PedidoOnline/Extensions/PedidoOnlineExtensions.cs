/*
 * Sends order status changes from this system to external ordering integrations and builds
 * storefront links from a prefix. NotificarMudancaStatusDeliveryAsync loads the delivery and
 * prefers the integration linked by a stored order GUID; otherwise it looks up the DeliveryHubData
 * record. It then maps the local status code to that integration's status.
 * NotificarFinalizacaoAsync handles queued finish or cancel changes, but only for orders linked
 * through DeliveryHubData. Both reduce the outcome to nothing sent, sent, or sending failed, and
 * they return exceptions as failed responses rather than throwing them.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Services.PedidoOnline.Modelos;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Resources.Work;
using Consumer.Resources.Services;
using MeldaNia.Common;

namespace Consumer.Services.PedidoOnline.Extensions
{
    public static class PedidoOnlineExtensions
    {
        /// <summary>
        /// enviou stays null when no call was made, which yields a success response saying nothing
        /// was done. sistema names the integration used in the messages and stays empty if the
        /// order has none.
        /// </summary>
        public static async Task<IExecutionResponse> NotificarMudancaStatusDeliveryAsync(this PedidoOnlineService self, int codPedido)
        {
            IExecutionResponse retorno = null;
            bool? enviou = null;
            string sistema = "";

            try
            {
                var delivery = UnitUtils.Create(self.Logger, self.DbSettings).Unit.Delivery.Selecionar(codPedido);
                if (delivery == null)
                {
                    throw new ResponseException(string.Format(UtilPedidoOnlineRes.PedidoNaoLocalizado, codPedido));
                }

                // The whole chain yields null when PEDIDOS is null or when no entry matches
                // codPedido. TryParse then leaves Guid.Empty, which sends the order to the other
                // branch.
                var guidIntegracao = delivery.PEDIDOS?.MELDANIAPEDIDO.FirstOrDefault(ip => ip.CODIGOPEDIDOCONSUMER == codPedido)?.GUIDPEDIDOMELDANIA;
                Guid.TryParse(guidIntegracao, out var guidPedidoMeldaNia);

                if (guidPedidoMeldaNia != Guid.Empty)
                {
                    sistema = "MeldaNia";

                    MdPedidoStatusEnum? status = null;
                    // Only the codes A, S and F map to a status. Any other code leaves status
                    // null, so nothing is sent.
                    if (delivery.STATUS == "A")
                    {
                        status = MdPedidoStatusEnum.ACEITO;
                    }
                    else if (delivery.STATUS == "S")
                    {
                        status = MdPedidoStatusEnum.SAIU_PARA_ENTREGA;
                    }
                    else if (delivery.STATUS == "F")
                    {
                        status = MdPedidoStatusEnum.ENTREGUE;
                    }

                    if (status.HasValue)
                    {
                        var enviouMeldaNia = await self.MeldaNia.AlterarStatusPedidoMeldaNia(guidPedidoMeldaNia.ToString(), status.Value);
                        enviou = enviouMeldaNia;
                    }
                }
                else
                {
                    // Reached when the order has no usable GUID. If no integration record exists
                    // either, nothing is sent.
                    var integracaoPedido = self.Bloco.DeliveryHubData.SelectPorPedido(codPedido);
                    if (integracaoPedido != null)
                    {
                        sistema = "DeliveryHub";

                        // When ISSHIPPABLE is false the platform handles delivery, so only
                        // acceptance is forwarded. Out-for-delivery and finished are only logged,
                        // and retorno stays null.
                        var logisticaDaPlataforma = !integracaoPedido.ISSHIPPABLE;

                        if (delivery.STATUS == "A")
                        {
                            retorno = await self.Bloco.DeliveryHub.AlterarStatusPedido(DeliveryIntegration.Domain.Enumerators.OrderStatus.ACCEPTED, integracaoPedido.ID);
                        }
                        else if (delivery.STATUS == "S")
                        {
                            if (logisticaDaPlataforma)
                            {
                                self.Logger?.WriteInfo($"Pedido {codPedido}: status 'saiu para entrega' não enviado à integração pois a logística é da plataforma (ISSHIPPABLE = false).");
                            }
                            else
                            {
                                retorno = await self.Bloco.DeliveryHub.AlterarStatusPedido(DeliveryIntegration.Domain.Enumerators.OrderStatus.OUT_FOR_DELIVERY, integracaoPedido.ID);
                            }
                        }
                        else if (delivery.STATUS == "F")
                        {
                            if (logisticaDaPlataforma)
                            {
                                self.Logger?.WriteInfo($"Pedido {codPedido}: status 'finalizado/entregue' não enviado à integração pois a logística é da plataforma (ISSHIPPABLE = false).");
                            }
                            else
                            {
                                retorno = await self.Bloco.DeliveryHub.AlterarStatusPedido(DeliveryIntegration.Domain.Enumerators.OrderStatus.DELIVERED, integracaoPedido.ID);
                            }
                        }

                        // A null retorno means no call was made, so enviou stays null and the
                        // no-action message follows.
                        if (retorno != null)
                        {
                            enviou = retorno.Success;
                        }
                    }
                }

                // Example: status S on a platform-delivered order leaves enviou null, so the
                // caller gets success with the no-action message.
                if (!enviou.HasValue)
                {
                    retorno = new ExecutionResponse(true, string.Format(PedidoOnlineRes.StatusPedidoNaoGerouNenhumaAcaoNotificacao, codPedido, sistema));
                    return retorno;
                }

                if (enviou.Value == true)
                {
                    retorno = new ExecutionResponse(true, string.Format(PedidoOnlineRes.MudancaStatusPedidoFoiEnviada, codPedido, sistema));
                }
                else
                {
                    retorno = new ExecutionResponse(false, string.Format(PedidoOnlineRes.ImpossivelEnviarMudancaStatus, codPedido, sistema));
                }
            }
            catch (Exception ex)
            {
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }

        /// <summary>
        /// Unlike the delivery method, a missing integration record raises a
        /// RuleValidationException. That exception is logged as an error and returned as a plain
        /// failure with its message, not as an exception response.
        /// </summary>
        public static async Task<IExecutionResponse> NotificarFinalizacaoAsync(this PedidoOnlineService self, FilaPedidoOnlineMudanca fila)
        {
            IExecutionResponse retorno;
            bool? enviou = null;
            string sistema;

            try
            {
                sistema = "DeliveryHub";
                var integracao = self.Bloco.DeliveryHubData.SelectPorPedido(fila.CodigoPedido);
                if (integracao == null)
                {
                    throw new RuleValidationException($"Informação de integração não encontrada para o pedido: {fila.CodigoPedido} ");
                }

                // Any change type other than Finalizado is treated as a cancellation and sent with
                // fila.Motivo as the reason.
                if (fila.TipoMudanca == TiposMudancaPedidoFila.Finalizado)
                {
                    retorno = await self.Bloco.DeliveryHub.AlterarStatusPedido(DeliveryIntegration.Domain.Enumerators.OrderStatus.DELIVERED, integracao.ID);
                }
                else
                {
                    var param = new CancelamentoPedidoParam(null, fila.Motivo);
                    retorno = await self.Bloco.DeliveryHub.SolicitarCancelamentoPedidoAsync(integracao.ID, param);
                }

                // retorno is null only if the integration call itself returned null. In that case
                // the no-action message is used.
                if (retorno != null)
                {
                    enviou = retorno.Success;
                }
                if (!enviou.HasValue)
                {
                    retorno = new ExecutionResponse(true, string.Format(PedidoOnlineRes.StatusPedidoNaoGerouNenhumaAcaoNotificacao, fila.CodigoPedido, sistema));
                    return retorno;
                }

                if (enviou.Value == true)
                {
                    retorno = new ExecutionResponse(true, string.Format(PedidoOnlineRes.MudancaStatusPedidoFoiEnviada, fila.CodigoPedido, sistema));
                }
                else
                {
                    retorno = new ExecutionResponse(false, string.Format(PedidoOnlineRes.ImpossivelEnviarMudancaStatus, fila.CodigoPedido, sistema));
                }
            }
            catch (RuleValidationException ex)
            {
                self.Logger?.WriteError(ex.Message);
                retorno = new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                self.Logger?.WriteException(ex);
                retorno = new ExecutionResponse(ex);
            }

            return retorno;
        }

        /// <summary>
        /// Builds an https address with prefixo as the subdomain, without trimming or validating
        /// the prefix.
        /// </summary>
        public static string RetornarUrlMeldaNia(this string prefixo)
            => $"https://{prefixo}.meldania.com";

        /// <summary>
        /// Null, empty or blank prefixes give null. Otherwise surrounding spaces are trimmed first,
        /// so " loja " is used as "loja".
        /// </summary>
        public static string RetornarLinkCardapio(this string? prefixo)
            => string.IsNullOrWhiteSpace(prefixo) ? (string?)null : RetornarUrlMeldaNia(prefixo.Trim());
    }
}
