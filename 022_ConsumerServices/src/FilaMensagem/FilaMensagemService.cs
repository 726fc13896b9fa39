using System;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.Utils.Extensions.Logging;
using Newtonsoft.Json;

namespace Consumer.Services.FilaMensagem
{
    /// <summary>
    /// Legacy (pre-V20) message-queue service on the creator's context.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class FilaMensagemService : ServiceContext
    {
        /// <summary>Tag of the courier-app queue; the message name is the reason (OpcoesFilaEntregador).</summary>
        public const string TagAppEntregador = "AppEntregador";
        /// <summary>Tag of the online-order sync queue; the message name is the TiposMudancaPedidoFila.</summary>
        public const string TagPedidoOnline = "PedidoOnline";
        public const string MudancaEntregador = "MudancaEntregador";

        public FilaMensagemService() { }

        public FilaMensagemService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        public ExecutionResponse ReportarEnvioPedido(PedidoMudanca model)
            => Reportar(TagAppEntregador, OpcoesFilaEntregador.PedidoEnvio, model);

        public ExecutionResponse ReportarFinalizacaoPedido(PedidoMudanca model)
            => Reportar(TagAppEntregador, OpcoesFilaEntregador.PedidoFinalizacao, model);

        public ExecutionResponse ReportarMudancaEntregador(PedidoMudanca model)
            => Reportar(TagAppEntregador, MudancaEntregador, model);

        public ExecutionResponse ReportarEnvioPedidoOnline(FilaPedidoOnlineMudanca model)
            => Reportar(TagPedidoOnline, model.TipoMudanca.ToString(), model);

        /// <summary>
        /// Adds the element, as JSON, to the queue and saves at once; failures are logged and
        /// returned, never thrown.
        /// </summary>
        private ExecutionResponse Reportar<T>(string tag, string nome, T elto)
        {
            try
            {
                Db.FILAMENSAGEM.Add(new FILAMENSAGEM
                {
                    ID = Guid.NewGuid().ToString(),
                    INSERIDAEM = DateTime.Now,
                    NUMERORETIRADA = 0,
                    TAG = tag,
                    NOME = nome,
                    MENSAGEM = JsonConvert.SerializeObject(elto)
                });
                Db.SaveChanges();

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
