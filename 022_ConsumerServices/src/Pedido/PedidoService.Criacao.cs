/*
 * Creates orders, soft-deletes them and reports whether an order already has fiscal notes, all
 * through the shared Db context. The parameter-object CriarNovoPedido builds the order, keeps the
 * collaborator only if their role fits the order type, and hands each item to AdicionarItemPedido.
 * It then takes a ticket number from PEDIDOSENHA and saves everything in one last SaveChanges.
 * ExcluirPedido wraps ExcluirPedidoInterno in a transaction, so the deletion date, the LOG row and
 * the stock returns commit or roll back together. The checks build on VerificarEmissaoNotaValida,
 * whose Model is true when a note counts as issued; the availability and NOTAEMITIDA update
 * methods reuse it.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using MeldaNia.Provider;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;

using CALVONO.Common;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.CustomQueries.Geral;
using Consumer.Services.Estoque;


#pragma warning disable IDE0018

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        #region Campos

        /// <summary>
        /// Stock service that ExcluirPedidoInterno calls to post a return for each item handed back
        /// to stock.
        /// </summary>
        private Estoque.EstoqueService estSrv;

        #endregion

        #region Métodos

        #region Criar Novo

        /// <summary>
        /// Cria um novo Pedido.
        /// </summary>
        /// <param name="param">Parâmetros.</param>
        /// <returns>Pedido criado.</returns>
        public PEDIDOS CriarNovoPedido(CriarNovoParam param)
        {
            #region Inicializa Variáveis

            // The entity is created through the context but is not attached yet; it is added
            // either before the items are saved or just before the final SaveChanges.
            var pedido = Db.PEDIDOS.Create();

            #endregion

            #region Colaborador

            // Both flags stay false when no collaborator is given, and CODIGOCOLABORADOR is then
            // left unset.
            var promotor = false;
            var garcom = false;

            if (param.CodigoColaborador != null)
            {
                // A contact may hold several functions, so promoter and waiter are checked
                // separately against CONTATOFUNCAO.
                promotor = Db.CONTATOFUNCAO
                    .Any(a => a.CODIGOCONTATO == param.CodigoColaborador.Value && a.CODIGOFUNCAO ==
                                (int)FuncoesColaborador.ColaboradorPromotoria);

                garcom = Db.CONTATOFUNCAO
                    .Any(a => a.CODIGOCONTATO == param.CodigoColaborador.Value &&
                                a.CODIGOFUNCAO == (int)FuncoesColaborador.ColaboradorGarcom);

                // Counter orders accept only a promoter and every other order type accepts only a
                // waiter. A collaborator without the matching role is dropped from the order.
                // AdicionarItemPedido still receives param.CodigoColaborador below.
                if (param.Numero == (int)PedidosTipo.Balcao)
                {
                    if (promotor)
                        pedido.CODIGOCOLABORADOR = param.CodigoColaborador;
                }
                else
                {
                    if (garcom)
                        pedido.CODIGOCOLABORADOR = param.CodigoColaborador;
                }
            }

            #endregion

            #region Inicializar pedido

            // Order numbers from PedidosTipo.Mesa upward get the service-charge percentage from
            // the first CONFIG row. Lower numbers leave it unset.
            if (param.Numero >= (int)PedidosTipo.Mesa)
                pedido.PERCENTUALTAXASERVICO = Db.CONFIG.Select(r => r.TAXASERVICO).FirstOrDefault();

            pedido.CODIGOUSUARIOCRIADOR = param.CodigoUsuarioCriador;
            pedido.CODIGOCONTATOCLIENTE = param.CodigoCliente;
            // The opening time comes from the database server's clock, not from this machine's
            // clock.
            pedido.DATAABERTURA = new Queries(Db).ObterDataHoraServidor();
            pedido.NUMERO = param.Numero;
            // A null name is stored as an empty string.
            pedido.NOME = param.Nome ?? string.Empty;
            pedido.SUBTOTALPAGO = 0;
            pedido.VALORTOTALITENS = 0;
            pedido.TOTALSERVICO = 0;
            pedido.TOTALDESCONTO = 0;
            pedido.TOTALDESCONTOICMSDESON = 0;
            pedido.CONTASOLICITADA = "N";
            pedido.IMPRESSAOSOLICITADA = "N";
            pedido.QUANTIDADEPESSOAS = param.QtdPessoas;
            pedido.CODIGOPEDIDOORIGEM = param.CodigoOrigem;
            pedido.TAG = param.Tag;
            pedido.MAQUINAIDFULL = param.MaquinaId;

            // CODIGOUSUARIOCRIADOR ends up as param.CodigoUsuario, or null when that is 0. This
            // replaces the value taken from CodigoUsuarioCriador above.
            if (param.CodigoUsuario != 0)
                pedido.CODIGOUSUARIOCRIADOR = param.CodigoUsuario;
            else
                pedido.CODIGOUSUARIOCRIADOR = null;

            // Item grouping is on only when the first CONFIG row has AGRUPARITENS equal to "S". A
            // missing row or any other value turns it off.
            var agruparItens = Db.CONFIG.Select(c => c.AGRUPARITENS).FirstOrDefault();
            var ehAgrupadaPorTipoMesa = agruparItens == "S";

            if (param.Items != null)
            {
                // With items, the order is saved first so that pedido.CODIGO has a key to pass to
                // AdicionarItemPedido. It is stored with a deletion date while the items are
                // added, which keeps it out of any query that filters on DATADELETE.
                pedido.DATADELETE = DateTime.Now;
                Db.PEDIDOS.Add(pedido);
                Db.SaveChanges();

                // Each top-level item is sent together with its child items in one call, and the
                // item-adding call's Model list is gathered across all items.
                foreach (var itemPedido in param.Items)
                {
                    // Children whose CODIGOITEMPEDIDOTIPO is 2 are left out of the list sent on;
                    // the parent is then put at index 0.
                    var itensPedido = itemPedido.ITENSPEDIDOFILHOS.Where(f => f.CODIGOITEMPEDIDOTIPO != 2).ToList();
                    //Retorna o Item + os Filhos caso tenha.
                    itensPedido.Insert(0, itemPedido);

                    // A null or zero quantity becomes 1. For example, QUANTIDADE 0 gives
                    // quantidadePedido 1, and 3 stays 3.
                    var quantidadePedido = (itemPedido.QUANTIDADE.GetValueOrDefault() == 0) ? 1 : itemPedido.QUANTIDADE.GetValueOrDefault(); //Caso a quantidade seja 0 vai 1.

                    // A recharge product, or a recharge package with at least one
                    // ServicosPacoteRecarga child, has its own quantity and unit price zeroed.
                    // quantidadePedido was read before this, so it keeps the original value.
                    if ((itemPedido.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == (int)TipoDoProdutoPdv.Recarga ||
                        (itemPedido.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == (int)TipoDoProdutoPdv.PacoteRecarga &&
                         itemPedido.ITENSPEDIDOFILHOS.Count(f => f.CODIGOITEMPEDIDOTIPO == (int)TipoItemPedido.ServicosPacoteRecarga) > 0)))
                    {
                        // itensPedido holds this same item object at index 0, so the zeroed values
                        // are what AdicionarItemPedido receives.
                        itemPedido.QUANTIDADE = 0;
                        itemPedido.VALORUNITARIO = 0;
                    }

                    // The items reported without stock are appended to ItensSemEstoque, which is
                    // created here when the caller gave none.
                    (param.ItensSemEstoque ??= new List<ItemSemEstoque>()).AddRange(AdicionarItemPedido(itensPedido,
                                                                    quantidadePedido,
                                                                    pedido.CODIGO,
                                                                    param.CodigoColaborador ?? 0,
                                                                    ehAgrupadaPorTipoMesa,
                                                                    param.CodigoUsuario,
                                                                    pedido,
                                                                    false,
                                                                    true).Model);
                }

                // The temporary deletion date is cleared here, but this only reaches the database
                // at the final SaveChanges.
                pedido.DATADELETE = null;
            }

            #region Senha

            // Ticket settings are read from the first PEDIDOSENHA row.
            var pedidoSenha = Db.PEDIDOSENHA.FirstOrDefault();

            // Tickets are issued only when UTILIZAR is "S" and the order type's letter is in
            // MODULOS. Numbers above Delivery need "M", and Balcao, Delivery and Caixa need "B",
            // "D" and "C".
            if (pedidoSenha.UTILIZAR == "S")
            {
                if ((pedido.NUMERO > (int)PedidosTipo.Delivery && pedidoSenha.MODULOS.Contains("M")) ||
                    (pedido.NUMERO == (int)PedidosTipo.Balcao && pedidoSenha.MODULOS.Contains("B")) ||
                    (pedido.NUMERO == (int)PedidosTipo.Delivery && pedidoSenha.MODULOS.Contains("D")) ||
                    (pedido.NUMERO == (int)PedidosTipo.Caixa && pedidoSenha.MODULOS.Contains("C")))
                {
                    // Numbering starts at NUMEROINICIAL when nothing has been issued yet,
                    // otherwise at NUMEROATUAL + 1. For example, NUMEROATUAL 41 gives 42, and if
                    // an open, undeleted order already holds 42, the loop moves on to 43.
                    var senha = (pedidoSenha.NUMEROATUAL == null) ? pedidoSenha.NUMEROINICIAL : (pedidoSenha.NUMEROATUAL + 1);

                    //OBS: Tem que verificar se essa senha está válida, porque caso o usuário tenha inserido uma senha no range, tem que pular
                    while (Db.PEDIDOS.Any(p => !p.DATADELETE.HasValue && !p.DATAFECHAMENTO.HasValue && p.SENHA == senha))
                        senha++;

                    // The order and PEDIDOSENHA.NUMEROATUAL get the same number, and both are
                    // saved by the SaveChanges below.
                    pedido.SENHA = senha;
                    pedidoSenha.NUMEROATUAL = senha;
                }
            }

            #endregion

            // CODIGO is still 0 only when there were no items, because the order was never added
            // or saved; the item path has already attached it.
            if (pedido.CODIGO == 0)
                Db.PEDIDOS.Add(pedido);

            // Stores the order's final state: the cleared deletion date, the ticket number and the
            // updated NUMEROATUAL.
            Db.SaveChanges();

            #endregion

            return pedido;
        }

        /// <summary>
        /// Cria um novo pedido.
        /// </summary>
        /// <param name="numero">Número do pedido.</param>
        /// <param name="nome">Nome do pedido.</param>
        /// <param name="codigoCliente">Código do cliente.</param>
        /// <param name="codigoColaborador">Código do colaborador.</param>
        /// <param name="origem">Origem do pedido.</param>
        /// <param name="qtdPessoas">Quantidade de pessoas no pedido.</param>
        /// <param name="items">Itens do pedido.</param>
        /// <param name="codigoUsuario">Código de usuário que cria o pedido.</param>
        /// <returns>Novo pedido.</returns>
        public PEDIDOS CriarNovoPedido(int numero,
                                       string nome,
                                       int? codigoCliente,
                                       int? codigoColaborador,
                                       PedidoOrigens origem,
                                       int qtdPessoas,
                                       List<ITENSPEDIDO> items,
                                       int codigoUsuario,
                                       string tag = "M-NV",
                                       List<ItemSemEstoque> itensSemEstoque = null,
                                       string maquinaId = null)
        {
            // Every item is stamped with the origin before it is passed on, so AdicionarItemPedido
            // sees the same origin as the order. CodigoUsuarioCriador is not set in the parameters
            // built below.
            if (items != null)
            {
                foreach (var item in items)
                {
                    item.CODIGOPEDIDOORIGEM = (int)origem;
                }
            }

            var param = new CriarNovoParam
            {
                Numero = numero,
                Nome = nome,
                CodigoCliente = codigoCliente,
                CodigoColaborador = codigoColaborador,
                CodigoOrigem = (int)origem,
                QtdPessoas = qtdPessoas,
                Items = items,
                CodigoUsuario = codigoUsuario,
                Tag = tag,
                ItensSemEstoque = itensSemEstoque,
                MaquinaId = maquinaId
            };

            return CriarNovoPedido(param);
        }

        #endregion

        #region Excluir

        /// <summary>
        /// Exclui o pedido interno.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        /// <param name="codigoUsuarioLogin">Código do usuário que irá excluir.</param>
        /// <param name="codigoUsuarioAdmin">Código do administrador para esse usuário que irá excluir.</param>
        /// <param name="motivo">Motivo da exclusão.</param>
        /// <param name="itensDevolverEstoque">Itens para devolver ao estoque.</param>
        private void ExcluirPedidoInterno(int codigoPedido,
                                          int codigoUsuarioLogin,
                                          int codigoUsuarioAdmin,
                                          string motivo,
                                          List<ITENSPEDIDO> itensDevolverEstoque)
        {
            // Deletion is soft: the row stays and is marked with DATADELETE.
            var pedido = Db.PEDIDOS.FirstOrDefault(r => r.CODIGO == codigoPedido);

            pedido.DATADELETE = DateTime.Now;

            // Each deletion writes a LOG row with the logged-in user, the authorizing admin, the
            // reason and the local time.
            var log = new LOG();
            log.CODIGOPEDIDO = pedido.CODIGO;
            log.CODIGOUSUARIOADMIN = codigoUsuarioAdmin;
            log.CODIGOUSUARIOLOGIN = codigoUsuarioLogin;
            log.MOTIVO = motivo;
            log.DATAHORAOPERACAO = DateTime.Now;

            Db.LOG.Add(log);

            // A null list means nothing goes back to stock. Each listed item is returned through
            // the stock service by its CODIGO, with a description made of the ExclusaoPedido text
            // plus the order code.
            if (itensDevolverEstoque != null)
            {
                foreach (var item in itensDevolverEstoque)
                {
                    estSrv.LancarDevolucao(item.CODIGO, PedidoServiceRes.ExclusaoPedido + " " + pedido.CODIGO, codigoUsuarioLogin);
                    // Changes are saved after each return, inside the caller's transaction, so a
                    // later failure still rolls them back.
                    Db.SaveChanges();
                }
            }

            // Saves the deletion date and the LOG row, which is the only save when no items are
            // returned.
            Db.SaveChanges();
        }

        /// <summary>
        /// Exclui o pedido.
        /// </summary>
        /// <param name="pedido">Pedido.</param>
        /// <param name="codigoUsuarioLogin">Código do usuário que irá excluir.</param>
        /// <param name="codigoUsuarioAdmin">Código do administrador para esse usuário que irá excluir.</param>
        /// <param name="motivo">Motivo da exclusão.</param>
        /// <param name="itensDevolverEstoque">Itens para devolver ao estoque.</param>
        public void ExcluirPedido(PEDIDOS pedido, int codigoUsuarioLogin, int codigoUsuarioAdmin, string motivo, List<ITENSPEDIDO> itensDevolverEstoque)
        {
            #region Validação

            if (pedido == null)
                throw new RuleValidationException("Pedido não informado para exclusão.");

            #endregion
            // ExcluirPedidoInterno saves several times, and the transaction makes those saves
            // commit or roll back as a unit.
            using (var transaction = Db.Database.BeginTransaction())
            {
                try
                {
                    ExcluirPedidoInterno(pedido.CODIGO,
                                     codigoUsuarioLogin,
                                     codigoUsuarioAdmin,
                                     motivo,
                                     itensDevolverEstoque);
                    // After the commit, the caller's own instance is reloaded so it shows the
                    // stored DATADELETE.
                    transaction.Commit();
                    Db.Entry(pedido).Reload();
                }
                catch (Exception ex)
                {
                    Logger?.WriteException(ex);
                    // On failure, the transaction is rolled back and the context's pending changes
                    // are undone. The exception is then rethrown to the caller.
                    transaction.Rollback();
                    ConsumerContext.UndoingChangesDbContextLevel(Db);
                    throw;
                }
            }
        }

        #endregion

        #region Validações Pedido

        /// <summary>
        /// Verifica se o Pedido está apto para emissão de notas fiscais.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        /// <returns>Response com objeto SingleResponse de sucesso ou falha e True se existir NFC-e.</returns>
        public SingleResponse<bool> VerificarEmissaoQualquerNota(int codigoPedido)
        {
            SingleResponse<bool> response = null;
            var qtdNFCe = 0;
            var qtdNFe = 0;
            string mensagem = null;
            string situacao = null;
            try
            {
                // Every NFC-e and NF-e linked to the order counts here, whatever its status. For
                // statuses, see VerificarEmissaoNotaValida.
                qtdNFCe = Db.NFCE.Where(r => r.PEDIDO == codigoPedido).Count();
                qtdNFe = Db.NFE.Where(r => r.CODIGOPEDIDO == codigoPedido).Count();
                if (qtdNFCe > 0 || qtdNFe > 0)
                {
                    // The text names the note kinds found: "NFC-e", "NF-e", or "NFC-e e NF-e" when
                    // both exist.
                    situacao = "";
                    if (qtdNFCe > 0) situacao += "NFC-e";
                    if (qtdNFe > 0)
                    {
                        if (situacao != "") situacao += " e ";
                        situacao += "NF-e";
                    }

                    mensagem = string.Format(PedidoServiceRes.PedidoPossuiNotasEmitidas, codigoPedido, situacao);
                    // When any note exists, the response carries success true and Model true.
                    response = new SingleResponse<bool>(true, mensagem) { Model = true };
                    return response;
                }

                // With no notes, Model is false and the message says none were issued.
                response = new SingleResponse<bool>()
                {
                    Message = string.Format(PedidoServiceRes.PedidoNaoPossuiNotaEmitida, codigoPedido),
                    Model = false
                };
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, PedidoServiceRes.ErroConsultarNotasPedido);
                // On a query failure, success is false and Model keeps its default. The message
                // adds the innermost exception text.
                response = new SingleResponse<bool>(false, string.Format(PedidoServiceRes.ErroNaVerificacaoSituacaoPedido, codigoPedido) + " " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Verifica se o Pedido está apto para emissão de notas fiscais.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        /// <returns>Response com objeto SingleResponse de sucesso ou falha e objeto se nota já foi emitida.</returns>
        public SingleResponse<bool> VerificarEmissaoNotaValida(int codigoPedido)
        {
            // Only authorized, cancelled or voided notes count as a valid issuance. Notes in any
            // other status do not block issuing a new one.
            List<short?> situacoesbaixapedido = new List<short?>() { (int)SituacoesNFCe.Autorizada,
                                                                     (int)SituacoesNFCe.Cancelada,
                                                                     (int)SituacoesNFCe.Inutilizada};
            SingleResponse<bool> response;

            try
            {
                //Verifica se alguma NFC-e já foi emitida com sucesso.
                if (Db.NFCE.Where(r => r.PEDIDO == codigoPedido && situacoesbaixapedido.Contains(r.SITUACAONFCE)).Count() > 0)
                {
                    response = new SingleResponse<bool>() { Message = string.Format(PedidoServiceRes.PedidoPossuiNFCeEmitida, codigoPedido), Model = true };
                    return response;
                }

                //Verifica se alguma NFe já foi emitida com sucesso.
                if (Db.NFE.Where(r => r.CODIGOPEDIDO == codigoPedido && situacoesbaixapedido.Contains((short?)r.CODIGOSITUACAO)).Count() > 0)
                {
                    response = new SingleResponse<bool>() { Message = string.Format(PedidoServiceRes.PedidoPossuiNFeEmitida, codigoPedido), Model = true };
                    return response;
                }

                response = new SingleResponse<bool>() { Message = string.Format(PedidoServiceRes.PedidoNaoPossuiNotaFiscalValida, codigoPedido), Model = false };
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(false, string.Format(PedidoServiceRes.ErroNaVerificacaoSituacaoPedido, codigoPedido) + " " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Verifica se o pedido está apto para emissão de notas fiscais.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        /// <returns>Response com objeto ExecutionResponse de sucesso ou falha e objeto se nota já foi emitida.</returns>
        public IExecutionResponse VerificarDisponibilidadeEmissao(int codigoPedido)
        {
            IExecutionResponse response = null;

            try
            {
                //Validação - Pedido existe.
                var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codigoPedido).AsNoTracking().FirstOrDefault();
                if (pedido == null)
                    throw new RuleValidationException(string.Format(PedidoServiceRes.PedidoNaoLocalizado, codigoPedido));

                //Validação - Pedido foi finalizado.
                if (!pedido.DATAFECHAMENTO.HasValue)
                    throw new RuleValidationException(string.Format(PedidoServiceRes.PedidoNaoFinalizado, codigoPedido));

                //Validação - Pedido já teve uma nota emitida.
                if (Helper.ToBooleanOrNull(pedido.NOTAEMITIDA).GetValueOrDefault())
                    throw new RuleValidationException(string.Format(PedidoServiceRes.PedidoPossuiNotaFiscalEmitida, codigoPedido));

                var validacao = VerificarEmissaoNotaValida(codigoPedido);
                // A failed note lookup is passed on as the execution response.
                if (!validacao.Success)
                {
                    response = validacao.ToExecutionResponse();
                    return response;
                }

                // Model true means a valid note already exists. The response then fails with that
                // note's message, because the order is not available for a new note.
                if (validacao.Model)
                {
                    response = new ExecutionResponse(false, validacao.Message);
                    return response;
                }

                // Success here means the order is closed, has no issued-note flag and has no valid
                // note.
                response = new ExecutionResponse(true, string.Format(PedidoServiceRes.PedidoNaoPossuiNotaFiscalEmitida, codigoPedido));
            }
            catch (RuleValidationException ex)
            {
                // Failed rules become an unsuccessful response carrying only the rule's message.
                // They are not logged.
                response = new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex, PedidoServiceRes.ErroAoVerificarDisponibilidadePedido);
            }

            return response;
        }

        /// <summary>
        /// Model is true only for an order that exists, is not closed and is not deleted.
        /// </summary>
        public SingleResponse<bool> VerificarPedidoAberto(int codigoPedido)
        {
            SingleResponse<bool> response = null;

            try
            {
                //Validação - Pedido existe.
                var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codigoPedido).AsNoTracking().FirstOrDefault();
                if (pedido == null)
                    throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, codigoPedido));

                //Validação - Pedido foi finalizado.
                if (pedido.DATAFECHAMENTO.HasValue)
                    throw new RuleValidationException(string.Format("Pedido {0} está finalizado.", codigoPedido));

                //Validação - Pedido foi excluído.
                if (pedido.DATADELETE.HasValue)
                    throw new RuleValidationException(string.Format("Pedido {0} está excluído.", codigoPedido));

                response = new SingleResponse<bool>();
                response.Model = true;
            }
            catch (RuleValidationException ex)
            {
                // Failed rules still count as a successful check with Model false. Callers can
                // tell "not open" apart from a real error, which gives success false.
                response = new SingleResponse<bool>(true, ex.Message);
                response.Model = false;
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Erro");
                response = new SingleResponse<bool>(false, PedidoServiceRes.ErroAoVerificarDisponibilidadePedido + " " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        #endregion

        #region Atualizar SituacaoEmissao Pedido

        /// <summary>
        /// Atualiza o campo que determina se o pedido teve uma nota fiscal emitida com base no valor retornado por VerificarEmissaoNotaValida.
        /// </summary>
        /// <param name="codPedido">Código do pedido a sofrer a atualização.</param>
        /// <returns>Response conforme sucesso ou falha na atualização.</returns>
        public IExecutionResponse AtualizarSituacaoEmissaoNotaPedido(int codPedido)
        {
            IExecutionResponse response;
            var notaEmitida = false;
            try
            {
                // A failed verification response is returned as is, and the order is not changed.
                var situacao = VerificarEmissaoNotaValida(codPedido);
                if (!situacao.Success) return situacao;
                notaEmitida = situacao.Model;
                // The order is loaded tracked and then refreshed, so the update starts from the
                // values in the database.
                var pedido = Db.PEDIDOS.Where(r => r.CODIGO == codPedido).FirstOrDefault();
                Db.RefreshEntity(pedido);
                // NOTAEMITIDA is set to 1 when a valid note exists, otherwise to null.
                if (notaEmitida)
                    pedido.NOTAEMITIDA = 1;
                else
                    pedido.NOTAEMITIDA = null;
                // The entry is marked Modified so the whole row is written on save.
                Db.Entry(pedido).State = EntityState.Modified;
                Db.SaveChanges();
                // The result is inverted: with a note issued, the response is unsuccessful, since
                // the order no longer allows issuing. Without a note, it succeeds.
                if (pedido.NOTAEMITIDA == 1)
                    response = new ExecutionResponse(false, string.Format(PedidoServiceRes.PedidoTeveSeuStatusEmissaoNotaFiscalAtualizado, codPedido));
                else
                    response = new ExecutionResponse(true, string.Format(PedidoServiceRes.PedidoPermiteEmissaoNotaFiscal, codPedido));
            }
            catch (RuleValidationException ex)
            {
                // Failed rules are wrapped in the response and are not logged. Other errors are
                // logged and reported with the innermost exception message.
                response = new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(false, string.Format(PedidoServiceRes.ErroNaVerificacaoSituacaoPedido, codPedido) + " " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }
        #endregion

        #endregion
    }
}
