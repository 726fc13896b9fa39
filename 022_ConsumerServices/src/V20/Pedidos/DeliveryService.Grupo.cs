using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System;
using CALVONO.Common;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class DeliveryService
    {
        /// <summary>
        /// Stage order used by the group rules: a status's index in this array is its position in
        /// the delivery flow. Moving, adding or removing an entry changes which sibling stops are
        /// advanced.
        /// </summary>
        private static readonly string[] EtapasDelivery =
        {
            "I",
            "P",
            "A",
            "S",
            "F"
        };

        /// <summary>
        /// True only for stages after the first, excluding "F". So a sibling is never replicated
        /// into "I" (index 0), an unknown status (index -1) or "F", and each stop finishes on its
        /// own.
        /// </summary>
        internal static bool AvancoReplicaNaRota(string statusNovo) =>
            Array.IndexOf(EtapasDelivery, statusNovo) > 0 && statusNovo != "F";

        /// <summary>
        /// A sibling follows only when it is strictly behind the new stage. With a current status
        /// of "P" and a new one of "S", positions 1 &lt; 3 give true. With "S" to "P" the sibling
        /// is never moved back, and a current status outside the array (-1) is left untouched.
        /// </summary>
        internal static bool DeveAvancarJuntoNaRota(string statusAtual, string statusNovo)
        {
            if (!AvancoReplicaNaRota(statusNovo))
            {
                return false;
            }

            int posAtual = Array.IndexOf(EtapasDelivery, statusAtual);
            int posNovo = Array.IndexOf(EtapasDelivery, statusNovo);

            return posAtual >= 0 && posAtual < posNovo;
        }

        /// <summary>
        /// Na Smart Delivery V2 o grupo é apenas logico (sem despacho unico):
        /// cada entrega avança de status de forma independente, mas sempre que
        /// uma parada avançar (Preparando, Pronto ou Saida), as paradas irmãs
        /// que estiverem atrás no mesmo grupo seguem com o mesmo status.
        /// </summary>
        private IExecutionResponse AvancarStatusGrupoPedidoInterno(int codPedido, AtualizacaoStatusParam param)
        {
            IExecutionResponse resp;
            try
            {
                // Checked before any group lookup, so "I" and "F" cost no query and report success
                // without touching siblings.
                if (!AvancoReplicaNaRota(param.Status))
                {
                    resp = new ExecutionResponse(true);
                    return resp;
                }

                int? codGrupoEntrega = Options.Unit.PedidoGrupoEntrega.SelecionarCodigoGrupoEntrega(codPedido);
                if (codGrupoEntrega == null)
                {
                    resp = new ExecutionResponse(true, "Pedido não possui grupo de entrega");
                    return resp;
                }

                // The order that started the change is skipped. Each sibling goes through the full
                // internal update, with the group code passed on so the log line records it.
                foreach (int codigoIrmao in Options.Unit.PedidoGrupoEntrega.ListarCodigoPedido(codGrupoEntrega.Value))
                {
                    if (codigoIrmao == codPedido)
                    {
                        continue;
                    }

                    DELIVERY irmao = Options.Unit.Delivery.Find(codigoIrmao);
                    // Siblings with no delivery row are skipped silently instead of failing the
                    // whole group.
                    if (irmao != null && DeveAvancarJuntoNaRota(irmao.STATUS, param.Status))
                    {
                        // The first failing sibling throws and stops the loop. Siblings already
                        // updated keep their new status.
                        AtualizarStatusPedidoInterno(codigoIrmao, param, codGrupoEntrega).ThrowWhenFalse();
                    }
                }

                resp = new ExecutionResponse(true,
                    $"Os demais pedidos do grupo {codGrupoEntrega} também foram atualizados.");
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new ExecutionResponse(e);
            }

            return resp;
        }

        /// <summary>
        /// O grupo de entrega precisa de propagação em cada status do pedido
        /// em entregas únicas, apenas no status de Saída para Entrega
        /// estes vínculos são propagados
        /// </summary>
        /// <param name="codPedido">Pedido</param>
        /// <param name="param">Parâmetros de Atualização do Status do Pedido</param>
        /// <returns>Dados da digitação do pedido</returns>
        private IExecutionResponse AtualizarStatusGrupoPedidoInterno(int codPedido, AtualizacaoStatusParam param)
        {
            IExecutionResponse resp;
            try
            {
                //Verificar se o pedido tem um grupo de entrega
                int? codGrupoEntrega = Options.Unit.PedidoGrupoEntrega.SelecionarCodigoGrupoEntrega(codPedido);
                if (codGrupoEntrega == null)
                {
                    resp = new SingleResponse<bool>(true, "Pedido não possui grupo de entrega");

                    return resp;
                }
                else
                {
                    //Verificar se o grupo de entrega tem o tamanho igual a 1
                    var pedidos = Options.Unit.PedidoGrupoEntrega.ListarCodigoPedido(codGrupoEntrega.Value).ToList();
                    int count = pedidos.Count();
                    // A group holding only this order has nothing to propagate, so it returns
                    // success without updating anything.
                    if (count == 1)
                    {
                        resp = new SingleResponse<bool>(true, $"Grupo {codGrupoEntrega} possui apenas o pedido {codPedido}");
                        return resp;
                    }
                    else
                    {
                        //Como a atualização do status foi identica, 
                        //vamos percorrer o grupo atualizando o status dos demais pedidos

                        foreach (int pedido in pedidos)
                        {
                            if (pedido != codPedido)
                            {
                                AtualizarStatusPedidoInterno(pedido, param, codGrupoEntrega).ThrowWhenFalse();
                            }
                        }

                        string msg = $"Os demais pedidos do grupo {codGrupoEntrega} também foram atualizados.";
                        resp = new ExecutionResponse(true, msg);
                        return resp;
                    }
                }
            }
            catch (ResponseException e)
            {
                Logger?.WriteException(e);
                resp = e.Response.ToSingleResponse<bool>();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                resp = new SingleResponse<bool>(e);
            }

            return resp;
        }
    }
}
