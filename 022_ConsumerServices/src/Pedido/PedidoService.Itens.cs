/*
 * Adds, deletes and edits order items, totals an order's values, and checks its payments and
 * fiscal notes. All of it works on one shared Db context and calls estSrv to post stock movements.
 * The public add and delete methods wrap Internal methods in a retry loop keyed on one Firebird
 * error code. Deleting and editing run inside explicit transactions that roll back and undo
 * tracked context changes on failure, so that a retried or later call does not save stale entity
 * state. The validation methods catch their own exceptions and return failure responses instead of
 * throwing.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects;
using Consumer.Services.Produto;
using System.Threading;
using static CALVONO.Common.Helper;
using Consumer.Resources.Services;
using Consumer.Common.Idiomas.Extensions;
using Consumer.Services.Config;
using System.Data.Entity.Infrastructure;
using System.Web;
using Consumer.Services.Fiscal;
using Consumer.Utils.Extensions.Logging;
using Newtonsoft.Json;
using Consumer.Db.Firebird.EF;
using Consumer.PaymentHub.Provider;
using System.Net.Http;
using System.Net.Http.Headers;
using Consumer.Services.Estoque;

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        /// <summary>
        /// Runs AdicionarItemPedidoInternal and retries it when the nested Firebird error code
        /// matches. It makes at most four attempts, waiting 300 ms before each retry.
        /// </summary>
        public SingleResponse<List<ItemSemEstoque>> AdicionarItemPedido(List<ITENSPEDIDO> itensPedidoAdd, decimal quantidade, int codigoPedido, int? codigoColaborador, bool agruparItens, int? codigoUsuario, PEDIDOS pedido = null, bool skipPromocao = false, bool manterQuantidadeComplementos = false, CAMPANHACONTATO campanhaContato = null)
        {
            SingleResponse<List<ItemSemEstoque>> response = new SingleResponse<List<ItemSemEstoque>>();
            response.Success = false;

            try
            {
                // A first attempt that succeeds returns here without entering the retry path.
                response = AdicionarItemPedidoInternal(itensPedidoAdd, quantidade, codigoPedido, codigoColaborador, agruparItens, codigoUsuario, pedido, skipPromocao, manterQuantidadeComplementos, campanhaContato);
            }
            catch (Exception ex)
            {
                // The error code is read from the exception two levels down,
                // ex.InnerException.InnerException. Any other code, or a missing inner exception,
                // is rethrown at once.
                if (((FbException)ex?.InnerException?.InnerException)?.ErrorCode == 335544345)
                {
                    // The loop retries up to three times. The first success returns straight from
                    // inside the loop.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            // With three retries the waiting totals at most 900 ms before giving
                            // up.
                            Thread.Sleep(300);
                            response = AdicionarItemPedidoInternal(itensPedidoAdd, quantidade, codigoPedido, codigoColaborador, agruparItens, codigoUsuario, pedido, skipPromocao, manterQuantidadeComplementos, campanhaContato);
                            return response;
                        }
                        catch (Exception ex1)
                        {
                            // A retry that fails with a different error stops the loop and
                            // surfaces that new exception. A failure with the same code lets the
                            // loop continue.
                            if (((FbException)ex1?.InnerException?.InnerException)?.ErrorCode != 335544345)
                            {
                                throw ex1;
                            }
                        }

                    }

                    // After three retries that all fail with the matching code, the first
                    // attempt's exception is rethrown, not the last retry's.
                    throw ex;
                }
                else
                {
                    throw ex;
                }
            }

            return response;
        }

        /// <summary>
        /// Builds a new, unsaved item that copies the order, product, parent item, type, name, cost
        /// and note fields of the given item. It leaves out quantity, price, code and DATADELETE,
        /// so the new item's CODIGO is not set here.
        /// </summary>
        private ITENSPEDIDO DuplicarItemDeArredondamento(ITENSPEDIDO item)
        {
            return new ITENSPEDIDO
            {
                CODIGOCOLABORADOR = item.CODIGOCOLABORADOR,
                CODIGOPEDIDO = item.CODIGOPEDIDO,
                PEDIDOS = item.PEDIDOS,
                CODIGOPRODUTODETALHE = item.CODIGOPRODUTODETALHE,
                PRODUTODETALHE = item.PRODUTODETALHE,
                ITEMPEDIDOPAI = item.ITEMPEDIDOPAI,
                DATAHORACADASTRO = item.DATAHORACADASTRO,
                IMPRESSO = item.IMPRESSO,
                JUNCAOMESA = item.JUNCAOMESA,
                DETALHES = item.DETALHES,
                CODIGOITEMPEDIDOTIPO = item.CODIGOITEMPEDIDOTIPO,
                NOMEPRODUTO = item.NOMEPRODUTO,
                PRECOCUSTO = item.PRECOCUSTO,
                CODIGOPEDIDOORIGEM = item.CODIGOPEDIDOORIGEM
            };
        }

        /// <summary>
        /// Soft-deletes an item and writes a LOG row with a reason, inside its own transaction. A
        /// stock return is posted only when devolverEstoque is true. Callers should go through
        /// ExcluirItemPedido to get the retry.
        /// </summary>
        private ExecutionResponse ExcluirItemPedidoInternal(ITENSPEDIDO item, int codigoUsuarioLogin, int codigoUsuarioAdmin, string motivo, bool devolverEstoque)
        {
            ExecutionResponse response = new ExecutionResponse();
            response.Success = false;

            // The log, the stock return and DATADELETE are committed together or not at all.
            using (var t = Db.Database.BeginTransaction())
            {
                try
                {
                    // The row is kept and only stamped with a delete time, so queries must filter
                    // on DATADELETE to hide it.
                    item.DATADELETE = DateTime.Now;
                    // The log is added to the context before its MOTIVO is extended below. This
                    // works because the entity is tracked and only persisted at SaveChanges.
                    LOG log = new LOG();
                    log.CODIGOITEMPEDIDO = item.CODIGO;
                    log.CODIGOUSUARIOADMIN = codigoUsuarioAdmin;
                    log.CODIGOUSUARIOLOGIN = codigoUsuarioLogin;
                    log.MOTIVO = motivo;
                    log.DATAHORAOPERACAO = DateTime.Now;
                    Db.LOG.Add(log);

                    // MOTIVO always gets exactly one suffix: returned to stock, not returned
                    // though stock is controlled (on the product itself or on any item in its
                    // ITENSDAFICHA), or stock not controlled.
                    if (devolverEstoque)
                    {
                        log.MOTIVO += " " + PedidoServiceRes.DevolvidoAoEstoque;
                        // The return is posted by item code. The following SaveChanges persists it
                        // inside the same transaction.
                        estSrv.LancarDevolucao(item.CODIGO, String.Format(PedidoServiceRes.ExclusaoXDoPedido, item.NOMEPRODUTO, item.CODIGOPEDIDO), codigoUsuarioLogin);
                        Db.SaveChanges();
                    }
                    else if (item.PRODUTODETALHE.ESTOQUECONTROLADO || item.PRODUTODETALHE.ITENSDAFICHA.Any(f => f.PRODUTODETALHEITEM.ESTOQUECONTROLADO))
                    {
                        log.MOTIVO += " " + PedidoServiceRes.NaoDevolvidoAoEstoque;
                    }
                    else
                    {
                        log.MOTIVO += " " + PedidoServiceRes.EstoqueNaoControlado;
                    }

                    // This save persists DATADELETE and the log in every branch, including the
                    // ones that posted no stock movement.
                    Db.SaveChanges();
                    t.Commit();
                    response.Success = true;

                }
                catch (Exception e)
                {
                    // The rollback only affects the database. The context still holds the pending
                    // entities until the undo call below clears them.
                    t.Rollback();
                    // The context changes are undone as well, so a retry does not save them twice.
                    ConsumerContext.UndoingChangesDbContextLevel(Db);
                    throw e;
                }
            }

            return response;
        }

        /// <summary>
        /// Public entry for item deletion. It uses the same retry scheme as AdicionarItemPedido: up
        /// to three extra attempts, 300 ms apart, only for the matching nested Firebird error code.
        /// Because the internal method undoes context changes before rethrowing, each retry starts
        /// from a clean context.
        /// </summary>
        public ExecutionResponse ExcluirItemPedido(ITENSPEDIDO item, int codigoUsuarioLogin, int codigoUsuarioAdmin, string motivo, bool devolverEstoque)
        {
            ExecutionResponse response = new ExecutionResponse();
            response.Success = false;

            try
            {
                response = ExcluirItemPedidoInternal(item, codigoUsuarioLogin, codigoUsuarioAdmin, motivo, devolverEstoque);
            }
            catch (Exception ex)
            {
                // Same nested error-code test as in AdicionarItemPedido. The first exception is
                // rethrown once the retries run out.
                if (((FbException)ex?.InnerException?.InnerException)?.ErrorCode == 335544345)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            Thread.Sleep(300);
                            response = ExcluirItemPedidoInternal(item, codigoUsuarioLogin, codigoUsuarioAdmin, motivo, devolverEstoque);
                            return response;
                        }
                        catch (Exception ex1)
                        {
                            if (((FbException)ex1?.InnerException?.InnerException)?.ErrorCode != 335544345)
                            {
                                throw ex1;
                            }
                        }

                    }

                    throw ex;
                }
                else
                {
                    throw ex;
                }
            }

            return response;
        }

        /// <summary>
        /// Posts the stock difference for an item whose quantity changed, then recalculates the
        /// order totals. It returns any items reported without stock. It opens no transaction
        /// itself, so the SaveChanges here join whatever transaction the caller has open.
        /// </summary>
        public List<ItemSemEstoque> AlterarQuantidadeItemPedido(ITENSPEDIDO itemPedido, decimal quantidadeOriginal, int codigoUsuario)
        {
            var itensSemEstoque = new List<ItemSemEstoque>();


            // An unchanged quantity skips both the stock posting and the totals recalculation, and
            // an empty list is returned.
            if (quantidadeOriginal != itemPedido.QUANTIDADE)
            {
                // The sign is original minus new. For example, 2 raised to 5 gives -3 and 5
                // lowered to 2 gives 3. A null new quantity counts as 0.
                var diferenca = quantidadeOriginal - itemPedido.QUANTIDADE.GetValueOrDefault();

                if (diferenca != 0)
                {
                    itensSemEstoque.AddRange(estSrv.LancarSaidaOuDevolucaoEditarItem(itemPedido, diferenca, String.Format(PedidoServiceRes.EdicaoDeXDoPedido, itemPedido.NOMEPRODUTO, itemPedido.CODIGOPEDIDO), codigoUsuario, false));
                    Db.SaveChanges();
                }

                // Totals are recalculated only for items attached to an order code.
                if (itemPedido.CODIGOPEDIDO.HasValue)
                {
                    var totalizacao = CalcularTotaisPedido(itemPedido.CODIGOPEDIDO.Value);

                    // A failed recalculation is only logged. It does not fail the quantity change.
                    if (!totalizacao.Success)
                        Logger?.WriteResponse(totalizacao);
                }
            }

            return itensSemEstoque;
        }

        /// <summary>
        /// Edits an item's note, quantity and complement children in one transaction. It returns
        /// items that lack stock. If that list is not empty, everything is rolled back and the
        /// context changes are undone, so the edit is saved only when no stock shortage was
        /// reported.
        /// </summary>
        public List<ItemSemEstoque> AlterarItemPedido(ITENSPEDIDO itemPedido, decimal quantidadeOriginal, List<ITENSPEDIDO> itensComplementosOriginais, int codigoUsuario, string novaObservacao)
        {
            var itensSemEstoque = new List<ItemSemEstoque>();

            using (var dbContextTransaction = Db.Database.BeginTransaction())
            {
                try
                {
                    // A non-blank new note is appended to DETALHES. It is joined with ", " unless
                    // the existing text already ends in a comma.
                    if (novaObservacao.Trim().Length > 0)
                    {
                        if (!String.IsNullOrEmpty(itemPedido.DETALHES))
                        {
                            // For example, "sem sal" plus "bem passado" becomes "sem sal, bem
                            // passado", while "sem sal," plus "bem passado" becomes "sem sal,bem
                            // passado" before the normalisation below.
                            if (itemPedido.DETALHES.Trim().Last() != ',')
                                itemPedido.DETALHES += ", " + novaObservacao.Trim();
                            else
                                itemPedido.DETALHES += novaObservacao.Trim();

                        }
                        else
                            itemPedido.DETALHES = novaObservacao.Trim();
                    }
                    // Normalises DETALHES even when no note was added. One trailing comma is
                    // removed, every comma becomes ", ", and the trimmed text is passed to
                    // Helper.RemoveDuplicateSpaces. For example, "sem sal,bem passado" becomes
                    // "sem sal, bem passado". A null or empty value is stored as "".
                    itemPedido.DETALHES = !String.IsNullOrEmpty(itemPedido.DETALHES) ? Helper.RemoveDuplicateSpaces((itemPedido.DETALHES.Last() == ',' ? itemPedido.DETALHES.Remove(itemPedido.DETALHES.LastIndexOf(',')) : itemPedido.DETALHES).Replace(",", ", ").Trim()) : "";

                    // The parent item's stock posting and totals run before its complements, all
                    // inside this transaction.
                    itensSemEstoque.AddRange(AlterarQuantidadeItemPedido(itemPedido, quantidadeOriginal, codigoUsuario));

                    // Only children whose product type is Complemento are compared with
                    // itensComplementosOriginais, the caller's snapshot taken before editing.
                    foreach (var itemComplemento in itemPedido.ITENSPEDIDOFILHOS.Where(i => i.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO.GetValueOrDefault() == (int)ProdutoTipos.Complemento))
                    {
                        // A complement found in the snapshot is compared state by state. One not
                        // in the snapshot is treated as newly added.
                        if (itensComplementosOriginais.Where(i => i.CODIGO == itemComplemento.CODIGO).Count() > 0)
                        {
                            var itemComplementoOriginal = itensComplementosOriginais.Where(i => i.CODIGO == itemComplemento.CODIGO).FirstOrDefault();

                            // This branch covers a complement that was deleted and is now
                            // restored. It posts minus its full quantity, matching the
                            // original-minus-new sign as if it went from 0 to its quantity.
                            if (itemComplementoOriginal.DATADELETE != null && itemComplemento.DATADELETE == null)
                            {
                                // The last argument is false here and true only in the branch
                                // where a complement has just been deleted.
                                itensSemEstoque.AddRange(estSrv.LancarSaidaOuDevolucaoEditarItem(itemComplemento, itemComplemento.QUANTIDADE.GetValueOrDefault() * (-1), String.Format("Edição de complemento {0} do pedido {1}", itemComplemento.NOMEPRODUTO, itemComplemento.CODIGOPEDIDO), codigoUsuario, false));
                                Db.SaveChanges();
                            }
                            else if (itemComplementoOriginal.DATADELETE == null && itemComplemento.DATADELETE != null)
                            {
                                // This branch covers a complement deleted during this edit. It
                                // posts its full positive quantity with the last argument true.
                                itensSemEstoque.AddRange(estSrv.LancarSaidaOuDevolucaoEditarItem(itemComplemento, itemComplemento.QUANTIDADE.GetValueOrDefault(), String.Format("Edição de complemento {0} do pedido {1}", itemComplemento.NOMEPRODUTO, itemComplemento.CODIGOPEDIDO), codigoUsuario, true));
                                Db.SaveChanges();
                            }
                            else if (itemComplementoOriginal.DATADELETE == null && itemComplemento.DATADELETE == null)
                            {
                                // Same sign rule as for the parent: an original of 1 and a current
                                // of 3 posts -2.
                                decimal diferenca = itemComplementoOriginal.QUANTIDADE.GetValueOrDefault() - itemComplemento.QUANTIDADE.GetValueOrDefault();

                                if (diferenca != 0)
                                {
                                    itensSemEstoque.AddRange(estSrv.LancarSaidaOuDevolucaoEditarItem(itemComplemento, diferenca, String.Format("Edição de complemento {0} do pedido {1}", itemComplemento.NOMEPRODUTO, itemComplemento.CODIGOPEDIDO), codigoUsuario, false));
                                    Db.SaveChanges();
                                }
                                else
                                {
                                    // An unchanged complement has its tracked entity changes
                                    // discarded, so no update is saved for it.
                                    ConsumerContext.UndoingChangesDbEntityLevel(Db, itemComplemento);
                                }
                            }
                            else
                            {
                                // Reached when the complement was deleted both before and after
                                // the edit. Its entity changes are discarded.
                                ConsumerContext.UndoingChangesDbEntityLevel(Db, itemComplemento);
                            }
                        }
                        else
                        {
                            // A complement not in the snapshot posts minus its quantity, as a move
                            // from 0 to its current quantity.
                            itensSemEstoque.AddRange(estSrv.LancarSaidaOuDevolucaoEditarItem(itemComplemento, itemComplemento.QUANTIDADE.GetValueOrDefault() * (-1), String.Format("Edição de complemento {0} do pedido {1}", itemComplemento.NOMEPRODUTO, itemComplemento.CODIGOPEDIDO), codigoUsuario, false));
                            Db.SaveChanges();
                        }
                    }

                    // The parent is marked Modified explicitly, so its note and quantity are
                    // written even if change tracking did not flag them.
                    Db.Entry(itemPedido).State = EntityState.Modified;
                    Db.SaveChanges();

                    // Commit happens only when no stock movement reported a shortage.
                    if (itensSemEstoque.Count() == 0)
                    {
                        dbContextTransaction.Commit();
                    }
                    else
                    {
                        // When there is a shortage the list is still returned to the caller after
                        // the rollback, so it can be shown. None of the edit is saved.
                        dbContextTransaction.Rollback();
                        ConsumerContext.UndoingChangesDbContextLevel(Db);
                    }

                    return itensSemEstoque;
                }
                catch (Exception e)
                {
                    // Any exception rolls back, clears pending context changes and rethrows,
                    // leaving the item unsaved.
                    dbContextTransaction.Rollback();
                    ConsumerContext.UndoingChangesDbContextLevel(Db);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Builds the value summary for an order from RetornarTotaisPedido. A deleted order gets
        /// all values zero. Errors are not thrown; they become a failed response whose message ends
        /// with the innermost exception text.
        /// </summary>
        public SingleResponse<ValoresPedidoViewModel> CalcularAplicarValoresPedido(int codigoPedido, int quantidadePessoas = 1, bool aplicar = true)
        {
            SingleResponse<ValoresPedidoViewModel> response;

            try
            {
                var pedido = Db.PEDIDOS.Find(codigoPedido);
                var config = Db.CONFIGNFCE.FirstOrDefault();
                var configuracao = Db.CONFIG.FirstOrDefault();

                // A missing order throws here, and the catch below turns it into a failed
                // response.
                if (pedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codigoPedido));

                ValoresPedidoViewModel valores = new ValoresPedidoViewModel();

                // Only an order without DATADELETE is totalled. A deleted order still returns its
                // entity with every value zero.
                if (pedido.DATADELETE == null)
                {
                    var totalizacao = RetornarTotaisPedido(codigoPedido);

                    if (!totalizacao.Success)
                        throw new ResponseException(totalizacao);

                    TotalizacaoPedido totalPedido = totalizacao.Model;

                    valores.ValorDesconto = totalPedido.ValorTotalDesconto;
                    valores.ValorDescontoIcmsDeson = totalPedido.ValorTotalDescontoIcmsDeson;
                    valores.ValorRestantePagar = totalPedido.ValorRestantePagar;
                    valores.ValorTotalItens = totalPedido.Itens.ValorTotalItensNaoGorjeta;
                    valores.ValorTotalPago = totalPedido.ValorTotalPago;
                    valores.ValorTotalServico = totalPedido.ValorTotalServico;
                    valores.ValorEntrega = totalPedido.ValorTotalEntrega;
                    valores.ValorIva = totalPedido.ValorTotalIva;
                    valores.ValorTotalPagar = totalPedido.ValorTotalPedido;
                    // The per-person value is the order total divided by quantidadePessoas. For
                    // example, a total of 90 with 3 people gives 30.
                    valores.ValorPorPessoa = totalPedido.ValorTotalPedido / quantidadePessoas;
                }
                else
                {
                    valores.ValorDesconto = 0;
                    valores.ValorDescontoIcmsDeson = 0;
                    valores.ValorRestantePagar = 0;
                    valores.ValorTotalItens = 0;
                    valores.ValorTotalPago = 0;
                    valores.ValorTotalServico = 0;
                    valores.ValorEntrega = 0;
                    valores.ValorIva = 0;
                    valores.ValorTotalPagar = 0;
                    valores.ValorPorPessoa = 0;
                }

                // The entity is attached in both branches, so callers get the order even when it
                // is deleted.
                valores.PedidoEntity = pedido;

                response = new SingleResponse<ValoresPedidoViewModel>(valores);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing order or failed totals, is reported as a
                // generic totals error plus the innermost exception message.
                response = new SingleResponse<ValoresPedidoViewModel>(false, PedidoServiceRes.ErroAoCalcularTotais + " "
                + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Succeeds only when the amount paid exactly equals the amount due. The comparison is
        /// decimal equality, so any difference, even a cent, fails. Exceptions become a failed
        /// ExecutionResponse.
        /// </summary>
        public IExecutionResponse ValidarPagamento(int codigoPedido)
        {
            IExecutionResponse response;

            try
            {
                var valor = CalcularTotalPagar(codigoPedido);
                var valorPago = CalcularTotalPago(codigoPedido);

                // The divergence message shows the paid and due amounts formatted with
                // ToStringLocal.
                if (valor != valorPago)
                {
                    throw new RuleValidationException(String.Format(PedidoServiceRes.ValorPagoDivergeValorPagar, valorPago.ToStringLocal(), valor.ToStringLocal()));
                }

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        /// <summary>
        /// Same check as the overload above, except that TotalFaltando is passed to
        /// CalcularTotalPago when computing the paid amount.
        /// </summary>
        public IExecutionResponse ValidarPagamento(int codigoPedido, decimal TotalFaltando)
        {
            IExecutionResponse response;

            try
            {
                var valor = CalcularTotalPagar(codigoPedido);
                // Only the paid side receives TotalFaltando. The due amount is computed as in the
                // single-argument overload.
                var valorPago = CalcularTotalPago(codigoPedido, TotalFaltando);

                if (valor != valorPago)
                {
                    throw new RuleValidationException(String.Format(PedidoServiceRes.ValorPagoDivergeValorPagar, valorPago.ToStringLocal(), valor.ToStringLocal()));
                }

                response = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        /// <summary>
        /// A pre-closing check that currently consists only of the payment match. A failure is
        /// returned as is.
        /// </summary>
        public IExecutionResponse ValidarPreFechamento(int codigoPedido)
        {
            var executionResponse = ValidarPagamento(codigoPedido);

            if (!executionResponse.Success)
                return executionResponse;

            // On success a new empty response is returned instead of the one from
            // ValidarPagamento.
            executionResponse = new ExecutionResponse();
            return executionResponse;
        }

        /// <summary>
        /// Collects every missing-data error across an order's payments and returns them together,
        /// instead of stopping at the first. Checks run only when NFC-e config exists and is active
        /// and the ExigirInfoPagtoCartaoPix parameter is true. Otherwise, or when there are no
        /// payments, it succeeds.
        /// </summary>
        public IExecutionResponse ValidarPagamentosPosPix(int codigoPedido)
        {
            IExecutionResponse response;

            List<string> errors = new List<string>();
            
            try
            {
                var pagamentos = Db.PAGAMENTOS.Listar(codigoPedido);

                // Config is read only when the order has at least one payment.
                if (pagamentos.Count() > 0)
                {
                    var configNFCe = srvConfigNfce.ObterConfigNFCe();
                    // Only the Model of the configuration response is used. Its Success flag is
                    // not checked.
                    bool exigirInformacoesPagtoPosPix = srvConfiguracao.RetornarConfiguracao<bool>(ParametrosEnum.ExigirInfoPagtoCartaoPix).Model;

                    //se NFC-e ativo
                    if (configNFCe != null && configNFCe.Ativo && exigirInformacoesPagtoPosPix)
                    {
                        // Each payment is checked on its own, and one payment can add more than
                        // one error.
                        foreach (var pagamento in pagamentos)
                        {
                            // A payment is skipped only when its order has NUMERO 0 and a DELIVERY
                            // with CODIGOTIPOENTREGA 1. A missing order or delivery leaves it
                            // checked.
                            bool isDelivery = false;
                            if (pagamento.PEDIDOS != null)
                            {
                                if (pagamento.PEDIDOS.NUMERO == 0)
                                {
                                    if (pagamento.PEDIDOS.DELIVERY != null)
                                    {
                                        if (pagamento.PEDIDOS.DELIVERY.CODIGOTIPOENTREGA == 1)
                                        {
                                            isDelivery = true;
                                        }
                                    }
                                }
                            }
                            if (!isDelivery)
                            {
                                // For fiscal codes 3, 4, 10 and 11, two independent checks apply:
                                // a device reference and an authorization number.
                                if (pagamento.FORMASPAGAMENTO.CODIGOFISCAL == 3 || pagamento.FORMASPAGAMENTO.CODIGOFISCAL == 4 || pagamento.FORMASPAGAMENTO.CODIGOFISCAL == 11 || pagamento.FORMASPAGAMENTO.CODIGOFISCAL == 10)
                                {
                                    // The device error is raised only when both CODIGOPOS and
                                    // CODTEFTRANPAYGO are absent. Either one is enough.
                                    if (pagamento.CODIGOPOS == null)
                                    {
                                        if (!pagamento.CODTEFTRANPAYGO.HasValue)
                                            errors.Add($"É necessário informar a maquininha da transação POS para emissão de NFC-e no seu Estado. Cadastrar no menu APPS -> CUPOM FISCAL -> POS. Ajustar Pagamento {pagamento.FORMASPAGAMENTO.DESCRICAO} {pagamento.OPERADORACARTAO1.NOME},Valor R$ {(pagamento.VALOR).ConverterComCasasDecimaisBr(2)}");
                                    }
                                    // A null, empty or whitespace-only authorization number adds
                                    // an error even when the device reference is present.
                                    if (string.IsNullOrWhiteSpace(pagamento.NUMEROAUTORIZACAOCARTAO))
                                    {
                                        errors.Add($"É necessário informar o número de autorização da transação POS para emissão de NFC-e no seu Estado. Ajustar Pagamento {pagamento.FORMASPAGAMENTO.DESCRICAO} {pagamento.OPERADORACARTAO1.NOME},Valor R$ {(pagamento.VALOR).ConverterComCasasDecimaisBr(2)}");
                                    }
                                }
                                // Fiscal code 17 needs only the identification number in
                                // NUMEROAUTORIZACAOCARTAO. No device reference is required.
                                if (pagamento.FORMASPAGAMENTO.CODIGOFISCAL == 17)
                                {
                                    if (string.IsNullOrWhiteSpace(pagamento.NUMEROAUTORIZACAOCARTAO))
                                    {
                                        errors.Add($"É necessário informar o número de identificação da transação Pix para emissão de NFC-e no seu Estado. Ajustar Pagamento {pagamento.FORMASPAGAMENTO.DESCRICAO} {pagamento.OPERADORACARTAO1.NOME},Valor R$ {(pagamento.VALOR).ConverterComCasasDecimaisBr(2)}");
                                    }
                                }
                            }
                        }
                    }
                }

                // Any collected error makes the response fail, with every message in
                // ErrorMessages.
                if (errors.Count == 0)
                    response = new ExecutionResponse();
                else
                    response = new ExecutionResponse(false) { ErrorMessages = errors };
            }
            catch (Exception ex)
            {
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        /// <summary>
        /// Reports, with Model true, whether the given orders have an NFCE row in situation 0 or
        /// 8888. For a single order it also requires that VerificarEmissaoNotaValida finds no valid
        /// note. Errors are logged and returned as a failed response.
        /// </summary>
        public SingleResponse<bool> VerificarEmissaoNFCeRejeitada(List<int> codPeds)
        {
            // The list is typed short? so that Contains can be matched directly against the
            // nullable SITUACAONFCE column.
            List<short?> situacoesRejeitada = new List<short?> { 0, 8888 };
            try
            {
                // The query covers all the given orders at once. An empty codPeds list matches
                // nothing and reaches the "no rejected note" result.
                if(Db.NFCE.Where(r => codPeds.Contains(r.PEDIDO) && situacoesRejeitada.Contains(r.SITUACAONFCE)).Count() > 0)
                {
                    // The valid-note check is done only when exactly one order is passed.
                    if(codPeds.Count() == 1)
                    {
                        // The single order is read from codPeds[0].
                        var existeNFValida = VerificarEmissaoNotaValida(codPeds[0]);
                        // Model true is returned only when the valid-note check succeeds and finds
                        // no valid note. If that check fails or finds a valid note, control falls
                        // through to the "no rejected note" result.
                        if(existeNFValida.Success == true && existeNFValida.Model == false){
                            return new SingleResponse<bool>
                                        {
                                            Message = String.Format("O(s) Pedido(s) possui(em) nota rejeitada/indefinida.") ,
                                            Model = true
                                        };                            
                        }            
                    }
                    else{
                            // With several orders, any matching row reports true without checking
                            // for valid notes.
                            return new SingleResponse<bool>
                                        {
                                            Message = String.Format("O(s) Pedido(s) possui(em) nota rejeitada/indefinida.") ,
                                            Model = true
                                        };            
                    }

                }
                // Reached when nothing matched, or when the single order also has a valid note or
                // its valid-note check did not succeed.
                return new SingleResponse<bool>
                            {
                                Message = String.Format("O(s) Pedido(s) não possui(em) nota rejeitada/indefinida.") ,
                                Model = false
                            };            
            }
            catch(Exception e)
            {
                // The exception is logged before being turned into a failed response with the
                // innermost message.
                Logger?.WriteException(e);
                return new SingleResponse<bool>(false, String.Format(PedidoServiceRes.ErroNaVerificacaoSituacaoPedido) + " " + e.GetInnerMostExceptionMessage());
            }
        }
    }
}
