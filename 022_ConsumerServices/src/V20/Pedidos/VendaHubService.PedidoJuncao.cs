/*
 * Merges one or more source orders into a destination order found by its number, creating the
 * destination when no open one exists. After the number and the source list are checked, a single
 * transaction is started. For each source, items move through JuntarItensInternal and payments are
 * transferred. The source is then either deleted or recalculated, with optional notification
 * messages. Finally the destination is recalculated, a general log entry records its totals before
 * and after, and the transaction commits only if the whole run succeeded.
 */
using Consumer.Services.Extensoes;
using Consumer.ServiceAbstractions.Services.Regras;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.EF;
using Consumer.Resources.App.Forms;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using System;
using System.Linq;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService
    {
        public SingleResponse<int?> JuntarPedidos(int numeroPedidoDestino, JuncaoParam param)
        {
            SingleResponse<int?> response = null;
            IUnitOptions unitOptions = null;
            string transactionId = null;
            decimal totalFinal = 0, totalInicial;
            int codPedidoDestino;
            try
            {
                // The destination number must pass Helper.IsBetween against 1 and
                // param.NumeroFichas; otherwise the call fails before any unit is opened.
                if (!Helper.IsBetween(numeroPedidoDestino, 1, param.NumeroFichas))
                    throw new CommonObjects.RuleValidationException(PedidoJuncaoRes.NumeroMesaComandaDestinoInvalido);

                unitOptions = UnitUtils.Create(Logger, DbSettings);

                IPedidoService pedidoService = Factory.CriarPedidoService(unitOptions);
                IItemPedidoService itemPedidoService = Factory.CriarItemPedidoService(unitOptions);
                IPagamentoService pagamentoService = Factory.CriarPagamentoService(unitOptions);
                IComumPedidoService comumPedidoService = Factory.CriarComumPedidoService(unitOptions);
                IValidacaoService validacaoService = Factory.CriarValidacaoService(unitOptions);
                ILogGeralService logGeralService = Factory.CriarLogGeralService(unitOptions);

                // Looks for an open, undeleted order with that number; ordering by CODIGO
                // descending makes the newest one win when several match.
                var pedidoDestinoParam = new EFSelectParam<CALVONO.Consumer.Data.Entities.PEDIDOS> { Filter = x => x.NUMERO == numeroPedidoDestino && x.DATAFECHAMENTO == null && x.DATADELETE == null, Order = x => x.OrderByDescending(y => y.CODIGO) };
                var pedidoDestino = unitOptions.Unit.Pedido.FindFirst(pedidoDestinoParam);
                if (pedidoDestino == null)
                {
                    // No open destination exists, so this class's Criar creates one with origin
                    // ComandaMobile, one person and the caller's machine, user and collaborator;
                    // totalFinal stays 0 in this case.
                    var tipoPedido = CALVONO.Consumer.Data.Business.PedidoFuncoes.RetornarTipo(numeroPedidoDestino);
                    var novoPedidoParam = new NovoPedidoParam()
                    {
                        Tipo = tipoPedido,
                        Origem = PedidoOrigens.ComandaMobile,
                        NumeroMesaComanda = numeroPedidoDestino,
                        QtdPessoas = 1,
                        PercentualTaxaServico = null,
                        MaquinaId = param.IdentificadorMaquina,
                        OrigemOperacao = param.OrigemOperacao,
                        NomeEstacao = Helper.NomeEstacao,
                        CodigoUsuario = param.CodigoUsuario,
                        CodigoColaborador = param.CodigoColaborador,
                        InserirMensagemNotificacao = false,
                        BuscarTaxaServico = true
                    };
                    var respPedidoNovo = this.Criar(novoPedidoParam);
                    respPedidoNovo.ThrowWhenFalse();
                    codPedidoDestino = respPedidoNovo.Model;
                }
                else
                {
                    codPedidoDestino = pedidoDestino.CODIGO;
                    // totalFinal holds the destination total before the merge, with null read as
                    // 0, and is logged as the initial total.
                    totalFinal = pedidoDestino.VALORTOTAL.GetValueOrDefault();
                }

                // ValidarPedidosJuncao checks param.CodigosPedidoOrigem against the destination
                // and returns the order codes to merge; a failed check ends in the catch block.
                var respCodPedidos = ValidarPedidosJuncao(unitOptions, codPedidoDestino, param.CodigosPedidoOrigem);

                respCodPedidos.ThrowWhenFalse();
                var codPedidos = respCodPedidos.Model;
                // An empty list is a rule error raised before the transaction starts, so there is
                // nothing to roll back.
                if (codPedidos.Count() == 0)
                    throw new CommonObjects.RuleValidationException(PedidoJuncaoRes.NaoHaPedidosJuntar);

                // Every per-source change, the destination recalculation and the log run inside
                // this one transaction, so one failed step rolls back the whole merge.
                transactionId = unitOptions.Unit.StartTransaction();

                /* Percorre a lista de pedidos de origem para proceder as alterações no pedido de destino */
                foreach (int codPedido in codPedidos)
                {
                    // Juntar itens
                    this.JuntarItensInternal(unitOptions, codPedido, codPedidoDestino, param);

                    // Transferir Pagamentos
                    pagamentoService.TransferirPedido(codPedido, codPedidoDestino)
                        .ThrowWhenFalse();

                    // Tells the optional notification which kind of change happened to this
                    // source.
                    AlteracoesPedido alteracoesPedido;
                    if (param.ExcluirPedidoOrigem)
                    {
                        // The deletion reason names the source and destination codes, and the same
                        // text is passed to the cancellation queue.
                        var motivo = string.Format(PedidoJuncaoRes.PedidoExcluidoMotivo, codPedido, codPedidoDestino);
                        var paramExcPed = new ExclusaoPedidoParam()
                        {
                            CodigoUsuario = param.CodigoUsuario,
                            Motivo = motivo
                        };
                        pedidoService.Excluir(codPedido, paramExcPed)
                            .ThrowWhenFalse();

                        comumPedidoService.GerenciarFilaCancelamentoPedido(codPedido, motivo)
                            .ThrowWhenFalse();

                        alteracoesPedido = AlteracoesPedido.Remocao;
                    }
                    else
                    {
                        // A kept source has its values recalculated after its items and payments
                        // have moved out.
                        pedidoService.AtualizarValores(codPedido)
                            .ThrowWhenFalse();

                        alteracoesPedido = AlteracoesPedido.ItemAdicionadoExistente;
                    }

                    /* Cria mensagem dos itens inseridos */
                    if (param.InserirMensagemNotificacao)
                    {
                        var mensagem = param.CriarMensagemNotificacao(alteracoesPedido);
                        comumPedidoService.CriarMensagemNotificacao(codPedido, mensagem)
                            .ThrowWhenFalse();
                    }
                }

                // Recalculated once after the loop, so the destination total reflects every merged
                // source.
                pedidoService.AtualizarValores(codPedidoDestino)
                    .ThrowWhenFalse();

                pedidoDestino = unitOptions.Unit.Pedido.Find(codPedidoDestino);
                // totalInicial holds the recalculated total. For example, a destination at 50
                // before and 80 after, merged with sources 12 and 15, logs "Totais inicial (50) e
                // final (80) antes da junção com os pedidos 12,15".
                totalInicial = pedidoDestino.VALORTOTAL.GetValueOrDefault();

                var logModel = new NovoLogParam()
                {
                    CodigoOrigem = codPedidoDestino,
                    CodigoUsuario = param.CodigoUsuario,
                    Origem = "Junção de Pedidos",
                    Descricao = $"Totais inicial ({totalFinal}) e final ({totalInicial}) antes da junção com os pedidos {string.Join(",", codPedidos)}"
                };
                logGeralService.Criar(logModel);

                /* Cria mensagem do pedido inserido */
                if (param.InserirMensagemNotificacao)
                {
                    var mensagem = param.CriarMensagemNotificacao(AlteracoesPedido.ItemAdicionadoExistente);
                    comumPedidoService.CriarMensagemNotificacao(codPedidoDestino, mensagem)
                        .ThrowWhenFalse();
                }

                response = new SingleResponse<int?>(true, PedidoJuncaoRes.JuncaoRealizadaSucesso, codPedidoDestino);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<int?>(ex);
            }
            finally
            {
                // A transaction exists only once validation has passed. It commits only when
                // response reports Success true and otherwise rolls back, including when an
                // exception replaced response.
                if (transactionId != null)
                {
                    if (response?.Success == true)
                        unitOptions.Unit.CommitTransaction(transactionId);
                    else
                        unitOptions.Unit.RollbackTransaction(transactionId);
                }
                unitOptions?.Disconnect();
            }

            return response;
        }
    }
}
