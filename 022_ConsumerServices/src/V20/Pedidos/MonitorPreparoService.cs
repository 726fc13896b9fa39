using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Preparation monitor actions on the items of one kitchen.
    /// </summary>
    public class MonitorPreparoService : ServiceUnit, IMonitorPreparoService
    {
        /// <summary>
        /// Stamps as produced and delivered, with the server time, every item of the kitchen still
        /// shown on the monitor: main items entered within the visibility time that are not
        /// delivered, and their children made in the same kitchen. Stamps already set are kept.
        /// </summary>
        public IExecutionResponse LimparPorCozinha(int codCozinha, string acao, int codColaborador)
        {
            try
            {
                var respConfig = SrvFactory.CriarConfiguracaoService().RetornarConfigMonitorPreparo();
                respConfig.ThrowWhenFalse();

                DateTime agora = Options.Unit.Db.ObterDataHoraServidor();
                DateTime inicioEm = agora.AddHours(-respConfig.Model.TempoVisibilidade);

                var principais = Options.Unit.PedidoItem.ListarCodigoCozinhaPrincipal(codCozinha, inicioEm, null, false).ToList();
                var codigos = principais
                    .Concat(principais.SelectMany(c => Options.Unit.PedidoItem.ListarCodigoCozinhaFilhos(c, codCozinha)))
                    .ToList();

                foreach (var codigo in codigos)
                {
                    var item = Options.Unit.PedidoItem.Localizar(codigo);
                    if (item == null)
                        continue;

                    item.DATAHORAPRODUZIDO = item.DATAHORAPRODUZIDO ?? agora;
                    item.DATAHORAENTREGUE = item.DATAHORAENTREGUE ?? agora;
                    Options.Unit.PedidoItem.Modify(item);
                }

                Logger?.WriteInfo($"Monitor de preparo: cozinha {codCozinha} limpa ({acao}) pelo colaborador {codColaborador}, {codigos.Count} itens");

                return new ExecutionResponse(true);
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
    }
}
