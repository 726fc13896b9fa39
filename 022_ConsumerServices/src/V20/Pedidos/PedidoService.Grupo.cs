/*
 * Reassigns the delivery collaborator of an order and, when smart delivery is active, of the other
 * orders in its delivery group. AlterarColaborador calls AtualizarColaboradorInterno, whose
 * boolean result says whether a pending order actually changed collaborator. Group propagation and
 * the assignment message happen only when that result is true. Propagation reuses the same
 * internal method on each other group order with InserirMensagem forced on. The internal methods
 * turn exceptions into failure responses instead of throwing.
 */
using Consumer.Utils.Extensions.Logging;
namespace Consumer.Services.V20.Pedidos
{
    using Consumer.CommonObjects;
    using Consumer.CommonObjects.Responses;
    using Consumer.ServiceAbstractions.Services.Pedidos;
    using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
    using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
    using Consumer.Utils.Extensions.Responses;
    using CALVONO.Common.Extensions;

    using System;
    using System.Linq;
    using Consumer.Resources.Services;

    public partial class PedidoService
    {
        /// <summary>
        /// The result is true only when the collaborator changed on an order whose NUMERO is 0.
        /// That value decides the queue and notification steps here and group propagation in the
        /// caller.
        /// </summary>
        private SingleResponse<bool> AtualizarColaboradorInterno(int codPedido, AtualizacaoColaboradorParam param)
        {
            SingleResponse<bool> resposta;
            try
            {
                var inserirMensagem = false;

                var pedido = SelecionarValidacaoInternal(codPedido, true);
                // Nullable comparison treats two nulls as equal, so clearing an already empty
                // collaborator changes nothing.
                if (pedido.CODIGOCOLABORADOR != param.CodigoColaborador)
                {
                    pedido.CODIGOCOLABORADOR = param.CodigoColaborador;

                    // Só adiciona informação da inserção na fila em pedidos pendentes
                    if (pedido.NUMERO == 0)
                    {
                        inserirMensagem = true;
                    }
                }

                // Modify runs even when nothing changed, and always before the queue and
                // notification calls.
                Options.Unit.Pedido.Modify(pedido);

                if (inserirMensagem)
                {
                    // The courier queue is touched only when the caller asks for it and a
                    // collaborator is set. Clearing the collaborator never queues anything.
                    if (param.InserirMensagem && param.CodigoColaborador != null)
                    {
                        srvComumPedido.GerenciarFilaEntregador(codPedido, param.CodigoColaborador.Value)
                            .ThrowWhenFalse();
                    }

                    if (param.InserirMensagemNotificacao)
                    {
                        var mensagemParam = new MensagemNotificacaoParam
                        {
                            Alteracao = AlteracoesPedido.Colaborador,
                            OrigemOperacao = param.OrigemOperacao,
                            NomeEstacao = param.NomeEstacao
                        };
                        srvComumPedido.CriarMensagemNotificacao(codPedido, mensagemParam).ThrowWhenFalse();
                    }
                }
                resposta = new SingleResponse<bool>(inserirMensagem);
            }
            catch (ResponseException exRes)
            {
                Logger?.WriteException(exRes);
                // Failures raised by ThrowWhenFalse arrive as ResponseException, and their
                // response content is kept in the returned result.
                resposta = exRes.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool>(ex);
            }

            return resposta;
        }

        /// <summary>
        /// Returns success without touching anything when the order has no delivery group or is the
        /// group's only order. The messages differ so the two cases can be told apart.
        /// </summary>
        private IExecutionResponse AtualizarColaboradorGrupoInterno(int codPedido, AtualizacaoColaboradorParam param)
        {
            IExecutionResponse resposta;
            try
            {
                var codGrupoEntrega = Options.Unit.PedidoGrupoEntrega.SelecionarCodigoGrupoEntrega(codPedido);
                if (codGrupoEntrega == null)
                {
                    resposta = new SingleResponse<bool>(true, $"Pedido não possui grupo de entrega");
                    return resposta;
                }

                var codigosPedidoGrupo = Options.Unit.PedidoGrupoEntrega.ListarCodigoPedido(codGrupoEntrega.Value);
                // For example, order 10 in a group whose only code is 10 leaves nothing to update.
                if (codigosPedidoGrupo.Count() == 1)
                {
                    resposta = new SingleResponse<bool>(true, $"Grupo {codGrupoEntrega} possui apenas o pedido {codPedido}");
                    return resposta;
                }

                // Forcing InserirMensagem on a copy leaves the caller's param unchanged.
                var paramGrupo = param.Clone();
                paramGrupo.InserirMensagem = true;

                foreach (var codigoPedidoGrupo in codigosPedidoGrupo)
                {
                    // The current order is skipped because the caller already updated it. The
                    // first failing order throws and ends the loop.
                    if (codigoPedidoGrupo != codPedido)
                    {
                        AtualizarColaboradorInterno(codigoPedidoGrupo, paramGrupo).ThrowWhenFalse();
                    }
                }
                var msg = $"Os demais pedidos do grupo {codGrupoEntrega} também foram atualizados.";
                resposta = new ExecutionResponse(true, msg);
            }
            catch (ResponseException exRes)
            {
                Logger?.WriteException(exRes);
                resposta = exRes.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool>(ex);
            }

            return resposta;
        }

        public IExecutionResponse AlterarColaborador(int codPedido, AtualizacaoColaboradorParam param)
        {
            IExecutionResponse resposta;
            try
            {
                var respAlterar = AtualizarColaboradorInterno(codPedido, param);
                respAlterar.ThrowWhenFalse();

                string msgretorno;
                // False means no pending order changed, so the group is left alone and the
                // no-update message is returned.
                if (respAlterar.Model)
                {
                    // Group propagation depends on the smart delivery configuration being active.
                    if (ConfiguracaoFlyweight.GetSmartDeliveryConfig(false).Ativo)
                    {
                        AtualizarColaboradorGrupoInterno(codPedido, param).ThrowWhenFalse();
                    }
                    msgretorno = string.Format(
                        PedidoServiceRes.PedidoAtribuidoParaEntregador, codPedido, param.CodigoColaborador);
                }
                else
                {
                    msgretorno = PedidoServiceRes.NenhumaAtualizacaoFoiRealizada;
                }

                resposta = new ExecutionResponse(true, msgretorno);
            }
            catch (ResponseException exRes)
            {
                // A ResponseException is returned as it is, whereas the internal methods convert
                // it to SingleResponse<bool>.
                this.Logger?.WriteResponse(exRes.Response);
                resposta = exRes.Response;
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                resposta = new ExecutionResponse(ex);
            }

            return resposta;
        }
    }
}
