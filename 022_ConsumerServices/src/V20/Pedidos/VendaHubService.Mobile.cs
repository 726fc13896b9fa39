/*
 * Finishes mobile orders selected by tag, using one unit of work for the whole batch and
 * disconnecting it in `finally`. For each order it waits until no item has been registered for a
 * few seconds, then recalculates values. Next it checks that the item set did not change
 * meanwhile, and promotes the tag only when no item is left uncalculated. After that it creates a
 * notification and, when configured, assigns a password inside a transaction of its own. A failure
 * in one order is logged and only that order is skipped. The result lists every order that got
 * through all steps, including orders whose tag stayed because items were uncalculated.
 */
using Consumer.Services.Extensoes;
using Consumer.Abstractions.Data.V2;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
    {
        /// <summary>
        /// Grace period, in seconds, counted from the later of the order's opening and its newest
        /// item registration.
        /// </summary>
        private const int SegundosMinimosAposUltimaInsercaoItem = 10;

        /// <summary>
        /// Builds a signature from the item count and the highest code. Codes {10, 12, 15} give
        /// "qtd=3;ultimo=15", and an empty list gives "qtd=0;ultimo=0". Added items or removals
        /// that change the count or the maximum change the signature.
        /// </summary>
        internal static string ObterAssinaturaItens(IEnumerable<int> codigosItens)
        {
            var codigos = codigosItens.ToList();
            var ultimoCodigo = 0;

            if (codigos.Count > 0)
                ultimoCodigo = codigos.Max();

            return $"qtd={codigos.Count};ultimo={ultimoCodigo}";
        }

        public ListResponse<int> ProcessarPedidosMobilePorTag(ProcessamentoMobileParam param)
        {
            IUnitOptions options = null;
            var listCodigosPedido = new List<int>();
            // Built once and reused for every order. `IniciarTransacao` is false, so the
            // recalculation is not asked to open its own transaction, and every item type is
            // recalculated.
            var atualizacaoValorParam = new AtualizacaoValorParam
            {
                OrigemOperacao = param.OrigemOperacao,
                NomeEstacao = param.NomeEstacao,
                InserirMensagemNotificacao = true,
                ValidarEdicao = true,
                IniciarTransacao = false,
                RegistrarLogsInfo = true,
                CalculoItens = new CalculoItensParam
                {
                    Calcular = true,
                    TipoCalculo = TiposCalculoItem.Todos
                }
            };
            var mensagemNotificacaoParam = param.CriarMensagemNotificacao();

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                var svcPedido = Factory.CriarPedidoService(options);
                var svcItemPedido = Factory.CriarItemPedidoService(options);
                var svcComumPedido = Factory.CriarComumPedidoService(options);
                // Configuration is read once per call, not once per order.
                var cfgPedido = ConfiguracaoFlyweight.GetPedidoConfig(false);

                // Candidate codes come from the repository, filtered by `param.Quantidade` and
                // `param.Tags`.
                var listCodigosPedidoMobile = options.Unit.Pedido.ListarCodigosMobilePorTag(param.Quantidade, param.Tags);

                foreach (var codPedido in listCodigosPedidoMobile)
                {
                    Logger?.WriteInfo($"Processando pedido: {codPedido}");

                    // Per-order `try`: any failure below logs the order and moves on, and that
                    // code is left out of the result.
                    try
                    {
                        var filtroItem = new Consumer.ServiceAbstractions.Repositories.Models.FiltroItem(true)
                        {
                            IgnorarItensServico = false
                        };

                        // The newest registration time may have no value; the check below then
                        // falls back to the opening date.
                        var dataUltimoItem = options.Unit.PedidoItem
                            .ListarPorPedido(codPedido, filtroItem)
                            .Max(item => item.DATAHORACADASTRO);

                        var pedido = options.Unit.Pedido.Find(codPedido);

                        if (pedido == null)
                        {
                            Logger?.WriteAlert($"Pedido {codPedido}: não localizado, processamento ignorado.");
                            continue;
                        }

                        var dataReferencia = pedido.DATAABERTURA;

                        if (dataUltimoItem.HasValue && dataUltimoItem.Value > dataReferencia)
                            dataReferencia = dataUltimoItem.Value;

                        // Uses the database server clock. Example: opened 12:00:00, last item
                        // 12:00:05, server time 12:00:12 gives 7 s < 10, so the order waits for a
                        // later cycle; at 12:00:15 it is processed.
                        if ((options.Unit.Db.ObterDataHoraServidor() - dataReferencia).TotalSeconds < SegundosMinimosAposUltimaInsercaoItem)
                        {
                            Logger?.WriteInfo($"Pedido {codPedido}: inserção de itens em andamento, processamento adiado.");
                            continue;
                        }

                        // Taken before recalculation and again after the uncalculated-item check.
                        // A difference means items arrived during totalization, and the order is
                        // skipped with its tag left for the next cycle.
                        var assinaturaInicial = ObterAssinaturaItens(options.Unit.PedidoItem.ListarCodigoPorPedido(codPedido, true));

                        // A failed response becomes a `ResponseException`, caught by the per-order
                        // handler.
                        AtualizarValores(codPedido, atualizacaoValorParam).ThrowWhenFalse();

                        var listResponse = svcItemPedido.VerificarItensNaoCalculados(codPedido);
                        listResponse.ThrowWhenFalse();

                        var assinaturaFinal = ObterAssinaturaItens(options.Unit.PedidoItem.ListarCodigoPorPedido(codPedido, true));

                        if (assinaturaInicial != assinaturaFinal)
                        {
                            Logger?.WriteAlert($"Pedido {codPedido}: itens alterados durante a totalização ({assinaturaInicial} -> {assinaturaFinal}), tag preservada para reprocessamento (tag no início do ciclo: '{pedido.TAG}').");
                            continue;
                        }

                        // Only an explicit false (no uncalculated items) promotes the tag;
                        // otherwise an alert is logged and the tag stays.
                        if (listResponse.Model == false)
                        {
                            Logger?.WriteInfo($"Pedido {codPedido}: totalização conferida ({assinaturaFinal}), promovendo a tag.");
                            svcPedido.AtualizarTagMobileProcessado(codPedido).ThrowWhenFalse();
                        }
                        else
                        {
                            Logger?.WriteAlert($"Pedido {codPedido}: existem itens não calculados.");
                        }

                        // Cria MensagemNotificacao pedido mobile disponibilizado.
                        svcComumPedido.CriarMensagemNotificacao(codPedido, mensagemNotificacaoParam).ThrowWhenFalse();

                        if (cfgPedido.UtilizaSenha)
                        {
                            var utilizaSenha = svcPedido.VerificarSenha(codPedido);

                            utilizaSenha.ThrowWhenFalse();

                            if (utilizaSenha.Model == true)
                            {
                                string codigoTransacao = null;
                                var sucesso = false;

                                // The transaction covers only the password assignment. It is
                                // committed if `AtribuirSenha` succeeded and rolled back
                                // otherwise, and the exception still reaches the per-order catch.
                                // If `StartTransaction` throws, the code is still null and nothing
                                // is rolled back.
                                try
                                {
                                    codigoTransacao = options.Unit.StartTransaction();
                                    svcPedido.AtribuirSenha(codPedido).ThrowWhenFalse();
                                    sucesso = true;
                                }
                                finally
                                {
                                    if (codigoTransacao != null)
                                    {
                                        if (sucesso)
                                            options.Unit.CommitTransaction(codigoTransacao);
                                        else
                                            options.Unit.RollbackTransaction(codigoTransacao);

                                        codigoTransacao = null;
                                    }
                                }
                            }
                        }

                        // Reached only after every step above completed for this order.
                        listCodigosPedido.Add(codPedido);
                    }
                    catch (ResponseException ex)
                    {
                        Logger?.WriteAlert($"Pedido ingorado: {codPedido}");
                        Logger?.WriteResponse(ex.Response);
                    }
                    catch (Exception ex)
                    {
                        Logger?.WriteAlert($"Pedido ingorado: {codPedido}");
                        Logger?.WriteException(ex);
                    }
                }

                // The outer handlers cover failures outside the per-order `try`, such as creating
                // services or listing the codes; in those cases no partial list is returned.
                return new ListResponse<int>(listCodigosPedido);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<int>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
        }
    }
}
