using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.Services.FilaMensagem;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using System;
using LegadoFila = Consumer.Services.FilaMensagem.FilaMensagemService;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Writes the queue messages that follow an order change: courier app and online order queues
    /// (same tags as the legacy service), station notifications, processing, printing and CRM.
    /// Every message carries the order code only, so its reader loads the current order.
    /// </summary>
    public class ComumPedidoService : ServiceUnit, IComumPedidoService
    {
        public const string TagNotificacao = "NotificacaoPedido";
        public const string TagCrm = "Crm";
        public const string NovoPedidoCrm = "NovoPedido";

        private IFilaMensagemService srvFila;

        public override void Inicializar()
        {
            base.Inicializar();
            this.srvFila = this.SrvFactory?.CriarFilaMensagemService(this.Options);
        }

        private IExecutionResponse Executar(Action acao)
        {
            try
            {
                acao();
                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        private void Inserir<T>(string tag, string nome, T elto)
        {
            srvFila.InserirMensagem(tag, nome, elto).ThrowWhenFalse();
        }

        /// <summary>
        /// The courier app gets messages only while it is active and only for deliveries to an
        /// address (type 1); an order without delivery has no courier.
        /// </summary>
        private bool VerificarAppEntregador(CALVONO.Consumer.Data.Entities.DELIVERY delivery, int codPedido)
        {
            if (delivery == null || !(ConfiguracaoFlyweight.GetAppEntregadorConfig()?.Ativo ?? false))
                return false;

            if (delivery.CODIGOTIPOENTREGA != 1)
            {
                Logger?.WriteInfo(string.Format(PedidoServiceRes.PedidoNaoConfiguradoEntregaEndereco, codPedido));
                return false;
            }
            return true;
        }

        private void ReportarPedidoOnline(int codPedido, TiposMudancaPedidoFila tipo, string motivo = null)
        {
            var pedido = Options.Unit.Pedido.Find(codPedido);
            // Origin codes 4, 6 and 7 are the online orders.
            if (pedido != null && pedido.CODIGOPEDIDOORIGEM.In(4, 6, 7))
            {
                Inserir(LegadoFila.TagPedidoOnline, tipo.ToString(), new FilaPedidoOnlineMudanca(codPedido, tipo) { Motivo = motivo });
            }
        }

        private void ReportarEntregador(int codPedido, int codColaborador)
        {
            if (VerificarAppEntregador(Options.Unit.Delivery.Find(codPedido), codPedido))
            {
                Inserir(LegadoFila.TagAppEntregador, LegadoFila.MudancaEntregador, new { CodigoPedido = codPedido, CodigoEntregador = codColaborador });
            }
        }

        /// <summary>
        /// Only deliveries being prepared, ready or out (P, A, S) are sent; any other order
        /// succeeds without a message.
        /// </summary>
        public IExecutionResponse GerenciarFilaEnvio(int codPedido)
        {
            return Executar(() =>
            {
                var delivery = Options.Unit.Delivery.Find(codPedido);
                if (delivery == null || !delivery.STATUS.In("P", "A", "S"))
                    return;

                if (VerificarAppEntregador(delivery, codPedido))
                {
                    Inserir(LegadoFila.TagAppEntregador, OpcoesFilaEntregador.PedidoEnvio, new PedidoMudanca(codPedido));
                }
                ReportarPedidoOnline(codPedido, TiposMudancaPedidoFila.ALL);
            });
        }

        public IExecutionResponse GerenciarFilaEntregador(int codPedido, int codColaborador)
        {
            return Executar(() => ReportarEntregador(codPedido, codColaborador));
        }

        /// <summary>
        /// The courier is the order's collaborator; an order without one fails with a message.
        /// </summary>
        public IExecutionResponse GerenciarFilaEnvioComEntregadorAtual(int codPedido)
        {
            return Executar(() =>
            {
                var codColaborador = Options.Unit.Pedido.Find(codPedido)?.CODIGOCOLABORADOR;
                if (!codColaborador.HasValue)
                {
                    throw new ResponseException(new ExecutionResponse(false, string.Format(PedidoServiceRes.PedidoXCodigoEntregadorNulo, codPedido, PedidoServiceRes.NaoHaveraInclusaoFilaSincronizacao)));
                }
                ReportarEntregador(codPedido, codColaborador.Value);
            });
        }

        /// <summary>
        /// P, A and S send the order to the courier app and F its finalization; other statuses
        /// queue nothing. Online orders are reported by the delivery service itself.
        /// </summary>
        public IExecutionResponse GerenciarFilaStatus(int codPedido, string status)
        {
            return Executar(() =>
            {
                string motivo = status.In("P", "A", "S") ? OpcoesFilaEntregador.PedidoEnvio
                    : status == "F" ? OpcoesFilaEntregador.PedidoFinalizacao : null;

                if (motivo != null && VerificarAppEntregador(Options.Unit.Delivery.Find(codPedido), codPedido))
                {
                    Inserir(LegadoFila.TagAppEntregador, motivo, new PedidoMudanca(codPedido));
                }
            });
        }

        /// <summary>
        /// The courier app already got the finalization with status F, so only an online order
        /// is reported here.
        /// </summary>
        public IExecutionResponse GerenciarFilaFinalizacao(int codPedido)
        {
            return Executar(() => ReportarPedidoOnline(codPedido, TiposMudancaPedidoFila.Finalizacao));
        }

        /// <summary>
        /// The courier app receives the order again so that it sees the cancellation; an online
        /// order is cancelled on its platform with the reason.
        /// </summary>
        public IExecutionResponse GerenciarFilaCancelamentoPedido(int codPedido, string motivo)
        {
            return Executar(() =>
            {
                if (VerificarAppEntregador(Options.Unit.Delivery.Find(codPedido), codPedido))
                {
                    Inserir(LegadoFila.TagAppEntregador, OpcoesFilaEntregador.PedidoEnvio, new PedidoMudanca(codPedido));
                }
                ReportarPedidoOnline(codPedido, TiposMudancaPedidoFila.Cancelamento, motivo);
            });
        }

        /// <summary>
        /// The message name is the kind of change, so readers can pick the changes they handle.
        /// </summary>
        public IExecutionResponse CriarMensagemNotificacao(int codPedido, MensagemNotificacaoParam param)
        {
            return Executar(() => Inserir(TagNotificacao, param.Alteracao.ToString(), new
            {
                CodigoPedido = codPedido,
                param.Alteracao,
                param.NomeEstacao,
                param.OrigemOperacao,
                param.Tipo
            }));
        }

        public IExecutionResponse CriarMensagemProcessamento(ProcessamentoPedidoInfo info)
        {
            return Executar(() => Inserir(OpcoesServicoAgent.ProcessamentoMobile.ToString(), OperacoesProcessamentoPedido.Calcular.ToString(), info));
        }

        public IExecutionResponse CriarMensagemImpressao(ImpressaoPedidoInfo info)
        {
            return Executar(() => Inserir(OpcoesServicoAgent.Impressao.ToString(), nameof(ImpressaoPedidoInfo), info));
        }

        /// <summary>
        /// Read by the CRM, which records the order for its customer (CrmClienteService.AtualizarPedido).
        /// </summary>
        public IExecutionResponse CriarMensagemNovoPedidoCrm(int codPedido)
        {
            return Executar(() => Inserir(TagCrm, NovoPedidoCrm, new InfoCrmNovoPedido { CodigoPedido = codPedido }));
        }
    }
}
