/*
 * Adds items to an existing order in the Hub from a single item structure, from several
 * structures, or as a copy of an existing order item, and returns the codes of the created items.
 * Each public method opens its own unit of work and checks that the order can be edited and its
 * delivery status. It then calls AdicionarItemInternal inside a database transaction and
 * disconnects in a finally block. AdicionarItemInternal fills origin codes and missing
 * descriptions through PreencherDadosEstruturaInternal, which applies PreencherDadosGrupoInternal
 * to the main group and to each child. It then splits the structure with
 * CriarListaEstruturaInternal, and for each part adjusts quantities, validates it, optionally
 * prices it and adds it. Exceptions are caught in each public method and returned as a failed
 * ListResponse.
 */
using Consumer.Services.Extensoes;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Geral;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Serviço com recursos de manipulação de vendas no Hub em nível de serviços de domínio.
    /// </summary>
    /// <returns>Uma instância de <seealso cref="VendaHubService"/>.</returns>
    public partial class VendaHubService : HubService, IVendaHubService
    {
        #region " SUPPORT "

        /// <summary>
        /// Reads the condition from the passed structure but changes only the clone, which it
        /// returns.
        /// </summary>
        private ItemEstruturaModel AjustarQtdFilhoComplementoInternal(IUnitOptions options, ItemEstruturaModel estrutura)
        {
            var estruturaAlt = estrutura.Clone();
            var isPorKgOuLtPigue = false;

            #region " PIGUE "

            // The rule that raises add-on and child quantities applies only when all three
            // conditions hold: the main quantity is above 1, the item is a plain product, and its
            // product is sold by kg or litre. Elsewhere add-on and child quantities are per main
            // unit (e.g. pizza halves at 0.5), and the value calculation multiplies them.
            if (estrutura.Principal.Item.Quantidade > 1 &&
                estrutura.Principal.Item.TipoItem == PedidoItemTipos.Produto &&
                options.Unit.Produto.SelecionarPorDetalhe(estrutura.Principal.Item.CodigoProdutoDetalhe).PorKgOuLt)
            {
                isPorKgOuLtPigue = true;
            }

            if(isPorKgOuLtPigue)
            {
                // Quantities are only ever raised, so an add-on already above the main quantity
                // keeps its value. Example: a main quantity of 2.5 with an add-on at 1 gives 2.5,
                // and an add-on at 3 stays 3.
                foreach (var itemComp in estruturaAlt.Principal.Complementos)
                {
                    if (itemComp.Content.Quantidade < estruturaAlt.Principal.Item.Quantidade)
                    {
                        itemComp.Content.Quantidade = estruturaAlt.Principal.Item.Quantidade;
                    }
                }

                // Children follow the same raise-only rule against the main quantity, and the
                // raised values feed the child add-on pass below.
                foreach (var itemFilho in estruturaAlt.Filhos)
                {
                    if (itemFilho.Content.Item.Quantidade < estruturaAlt.Principal.Item.Quantidade)
                    {
                        itemFilho.Content.Item.Quantidade = estruturaAlt.Principal.Item.Quantidade;
                    }
                }
            }

            #endregion

            // This runs whether or not the main-item rule above applied. It uses the child
            // quantities that rule may already have raised.
            foreach (var itemFilho in estruturaAlt.Filhos)
            {
                foreach (var itemCompFilho in itemFilho.Content.Complementos)
                {
                    // A child add-on takes its child's quantity when it is lower, or when it is
                    // higher and the child is a fraction. Examples: child 2 and add-on 1 gives 2;
                    // child 0.5 and add-on 1 gives 0.5; child 2 and add-on 3 stays 3, because the
                    // second test needs the child below 1.
                    if (itemCompFilho.Content.Quantidade < itemFilho.Content.Item.Quantidade ||
                        (itemCompFilho.Content.Quantidade > itemFilho.Content.Item.Quantidade && itemFilho.Content.Item.Quantidade < 1))
                    {
                        itemCompFilho.Content.Quantidade = itemFilho.Content.Item.Quantidade;
                    }
                }
            }

            return estruturaAlt;
        }

        /// <summary>
        /// Fills origin codes and empty descriptions on a clone of one group, meaning a main item
        /// plus its add-ons, and returns the clone. Lookups go through options.Unit, so they read
        /// from the caller's unit of work.
        /// </summary>
        private ItemGrupoModel PreencherDadosGrupoInternal(IUnitOptions options, ItemGrupoModel grupo)
        {
            var itemResult = grupo.Clone();
            // Supplies the message text used as the prefix of removal descriptions below.
            var msg = Factory.CriarMensagemService(options);

            // Only a code above zero is carried into CodigoItemOrigem. A zero, negative or missing
            // code gives null.
            itemResult.Item.CodigoItemOrigem = grupo?.Item?.Codigo > 0 ? grupo?.Item?.Codigo : null;

            // An absent add-on list is replaced by an empty one, so this loop and later steps can
            // iterate it without null checks.
            if (itemResult.Complementos is null)
                itemResult.Complementos = new Common.Misc.Sequences.SequenceList32<ItemModel>();

            for (var i1 = 0; i1 < itemResult.Complementos.Count; i1++)
            {
                var itemComp = itemResult.Complementos[i1].Content;
                // Add-ons without a positive code keep whatever origin they already had.
                if (itemComp.Codigo > 0)
                {
                    itemComp.CodigoItemOrigem = itemComp.Codigo;
                }
            }

            // The test reads the original group while the loop walks the clone's list. Entries
            // that already have a description are left as they are.
            if (grupo.Item.Observacao?.Lista != null)
            {
                for (var i1 = 0; i1 < itemResult.Item.Observacao.Lista.Count; i1++)
                {
                    var itemValor = itemResult.Item.Observacao.Lista[i1];
                    if (string.IsNullOrEmpty(itemValor.Descricao))
                    {
                        var obs = options.Unit.Observacao.Find(itemValor.Chave);
                        itemValor.Descricao = obs.DESCRICAO;
                        // Writing the element back by index keeps the change in the list whether
                        // the element type is a class or a struct.
                        itemResult.Item.Observacao.Lista[i1] = itemValor;
                    }
                }
            }

            if (grupo.Item.ItensFichaRemocao != null)
            {
                for (var i1 = 0; i1 < itemResult.Item.ItensFichaRemocao.Count; i1++)
                {
                    var itemValor = itemResult.Item.ItensFichaRemocao[i1];
                    if (string.IsNullOrEmpty(itemValor.Descricao))
                    {
                        var prod = options.Unit.ProdutoDetalhe.Find(itemValor.Chave);
                        // An empty removal entry becomes the RemoverItemFicha message followed by
                        // the extended name of the product found through the entry's
                        // product-detail key.
                        itemValor.Descricao = $"{msg.RemoverItemFicha} {prod.PRODUTOS.NomeExtendido}";
                        itemResult.Item.ItensFichaRemocao[i1] = itemValor;
                    }
                }
            }

            return itemResult;
        }

        /// <summary>
        /// Runs PreencherDadosGrupoInternal on the main group and then on each child group of a
        /// clone. A null child list becomes empty, so callers can iterate Filhos without checks.
        /// </summary>
        private ItemEstruturaModel PreencherDadosEstruturaInternal(IUnitOptions options, ItemEstruturaModel estrutura)
        {
            var estruturaResult = estrutura.Clone();
            estruturaResult.Principal = PreencherDadosGrupoInternal(options, estruturaResult.Principal);
            if (estruturaResult.Filhos is null)
                estruturaResult.Filhos = new Common.Misc.Sequences.SequenceList32<ItemGrupoModel>();
            for (int i = 0; i < estruturaResult.Filhos.Count;)
            {
                var grp = PreencherDadosGrupoInternal(options, estruturaResult.Filhos[i].Content);
                estruturaResult.Filhos[i].Content = grp;
                i++;
            }
            return estruturaResult;
        }

        /// <summary>
        /// Adds one structure to the order and returns the codes of every item row it creates. The
        /// item service is built on the same options, so its writes go through the transaction the
        /// caller has opened on options.Unit.
        /// </summary>
        private List<int> AdicionarItemInternal(IUnitOptions options, int codPedido, NovoItemParam param, ItemEstruturaModel estrutura)
        {
            #region " SUPPORT "

            var result = new List<int>();
            List<ItemEstruturaModel> lstEstrutura = null;
            var svcItemPedido = Factory.CriarItemPedidoService(options);
            // ValidarTotal is off for this validation, and prices are assigned only after
            // validation, inside the loop below.
            var valParam = new ValidacaoEstruturaParam
            {
                ValidarTotal = false
            };

            #endregion

            var estruturaParamPreenchida = PreencherDadosEstruturaInternal(options, estrutura);

            // AQUI AGRUPAMENTO DE COMPLEMENTOS PERGUNTA DA PIZZA
            if (VerificarEstruturaPergunta(estrutura))
            {
                // The question test looks at the caller's structure, but the regrouping is applied
                // to the filled copy.
                estruturaParamPreenchida = ReorganizarComplementosEstruturaPergunta(estruturaParamPreenchida);
            }

            // CriarListaEstruturaInternal may return several structures for one request. Each one
            // is adjusted, validated, priced and added separately, and an empty list adds nothing
            // and returns an empty list.
            lstEstrutura = CriarListaEstruturaInternal(options, estruturaParamPreenchida);
            foreach (var estruturaItem in lstEstrutura)
            {
                // Quantities are adjusted before validation, so the validator sees add-ons and
                // children already matched to their parents.
                estruturaParamPreenchida = AjustarQtdFilhoComplementoInternal(options, estruturaItem);
                svcItemPedido.ValidarEstrutura(estruturaParamPreenchida, valParam).ThrowWhenFalse();

                if (param.AtribuiPreco)
                {
                    // When both price flags are set, this step runs first and
                    // AtribuirMaiorPrecoTamanho works on its output, so Adicionar receives the
                    // result of both.
                    var r0 = svcItemPedido.AtribuirPrecoEstrutura(estruturaParamPreenchida, param.Valor);
                    r0.ThrowWhenFalse();
                    estruturaParamPreenchida = r0.Model;
                }

                if (param.AtribuiPrecoTamanho)
                {
                    var r0 = svcItemPedido.AtribuirMaiorPrecoTamanho(estruturaParamPreenchida);
                    r0.ThrowWhenFalse();
                    estruturaParamPreenchida = r0.Model;
                }

                var r = svcItemPedido.Adicionar(codPedido, param, estruturaParamPreenchida);
                // If this fails midway through the loop, earlier structures are already written.
                // The callers then roll back the whole transaction, undoing them together with
                // this one.
                r.ThrowWhenFalse();
                var codigo = r.Model;

                result.Add(codigo);
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Adds one structure to order codPedido and returns the new item codes. The order-level
        /// follow-up steps run only after the transaction has been committed.
        /// </summary>
        public ListResponse<int> AdicionarItem(int codPedido, NovoItemParam param, ItemEstruturaModel estrutura)
        {
            #region VARS

            ListResponse<int> result = null;
            List<int> lstResult = null;
            string transaction = null;
            var success = false;

            IUnitOptions options = null;

            // Timing covers failed calls too, because Register runs after the catch blocks.
            var chrono = System.Diagnostics.Stopwatch.StartNew();

            #endregion

            try
            {
                options = UnitUtils.Create(this.Logger, this.DbSettings);

                #region " COMMON SERVICES "

                var svcPedido = Factory.CriarPedidoService(options);
                var svcCmmPedido = Factory.CriarComumPedidoService(options);

                #endregion

                // Both checks run before the transaction opens, so a rejected order never starts
                // one.
                var valParam = new ValidarEdicaoPedidoParam(true);
                svcPedido.ValidarEdicao(codPedido, valParam).ThrowWhenFalse();
                svcPedido.VerificarStatusDelivery(codPedido).ThrowWhenFalse();

                try
                {
                    #region " TRANSACTION "

                    /*
                     * Entre o início e fim do uso da transação, não podem haver chamadas que compartilhem a mesma.
                     */
                    #region " START "

                    transaction = options.Unit.StartTransaction();

                    #endregion

                    // success is set only when the internal call returns. Any exception leaves it
                    // false, so the finally block rolls back, and the exception then reaches the
                    // outer catch blocks.
                    lstResult = AdicionarItemInternal(options, codPedido, param, estrutura);
                    success = true;

                    #endregion
                }
                finally
                {
                    #region " END "

                    if (transaction != null)
                    {
                        if (success)
                        {
                            options.Unit.CommitTransaction(transaction);
                        }
                        else
                        {
                            options.Unit.RollbackTransaction(transaction);
                        }
                        transaction = null;
                    }

                    #endregion
                }

                // These steps run after the commit, so if one fails the response is an error while
                // the added items stay saved.
                if (param.Origem == PedidoOrigens.MOBILE || param.Origem == PedidoOrigens.CardapioDigital)
                {
                    svcPedido.AtualizarTagMobileNovoItem(codPedido).ThrowWhenFalse();
                }

                if (param.AtualizarValores)
                {
                    svcPedido.AtualizarValores(codPedido).ThrowWhenFalse();
                }

                if (param.InserirMensagem)
                {
                    svcCmmPedido.GerenciarFilaEnvio(codPedido).ThrowWhenFalse();
                }

                if (param.InserirMensagemNotificacao)
                {
                    // The notification is created for an item addition, the same change type that
                    // AdicionarItens and CopiarItem use.
                    var notiParam = param.CriarMensagemNotificacao(AlteracoesPedido.ITEM_ADICIONAR);
                    svcCmmPedido.CriarMensagemNotificacao(codPedido, notiParam).ThrowWhenFalse();
                }

                result = new ListResponse<int>(lstResult);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                // A failed service response is logged and converted. Any other exception is
                // wrapped instead, so callers receive a ListResponse rather than an exception.
                result = ex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                result = new ListResponse<int>(ex);
            }
            finally
            {
                // options is still null when UnitUtils.Create failed, hence the null-conditional
                // call.
                options?.Disconnect();
            }

            chrono.Stop();
            Execution.Register(this, chrono.Elapsed);

            return result;
        }

        /// <summary>
        /// Adds several structures to one order in a single transaction and returns all new codes
        /// in input order. Unlike AdicionarItem, the follow-up steps run inside that transaction,
        /// AtualizarValores always runs, and the mobile tag is not updated.
        /// </summary>
        public ListResponse<int> AdicionarItens(int codPedido, NovoItemParam param, IEnumerable<ItemEstruturaModel> estruturas)
        {
            #region " VARS "

            ListResponse<int> result = null;
            List<int> resultLst = null;
            string transaction = null;

            IUnitOptions options = null;

            #endregion

            try
            {
                options = UnitUtils.Create(this.Logger, this.DbSettings);

                #region " COMMON SERVICES "

                var svcPedido = Factory.CriarPedidoService(options);
                var svcCmmPedido = Factory.CriarComumPedidoService(options);

                #endregion

                var valParam = new ValidarEdicaoPedidoParam(true);
                svcPedido.ValidarEdicao(codPedido, valParam).ThrowWhenFalse();
                svcPedido.VerificarStatusDelivery(codPedido).ThrowWhenFalse();

                // Collects the codes across all structures, while resultLst holds only the codes
                // of the structure just added.
                var lst = new List<int>();

                #region " TRANSACTION "
                /*
                 * Entre o início e fim do uso da transação, não podem haver chamadas que compartilhem a mesma.
                 */
                #region " START "

                transaction = options.Unit.StartTransaction();

                #endregion

                // An empty sequence adds nothing, but values are still recalculated and the
                // transaction is still committed.
                foreach (var estrItem in estruturas)
                {
                    resultLst = AdicionarItemInternal(options, codPedido, param, estrItem);
                    lst.AddRange(resultLst);
                }
                #endregion


                // Because these steps run before the commit, a failure in any of them sets a
                // failed result and makes the finally block roll back every structure added above.
                svcPedido.AtualizarValores(codPedido).ThrowWhenFalse();

                if (param.InserirMensagem)
                {
                    svcCmmPedido.GerenciarFilaEnvio(codPedido).ThrowWhenFalse();
                }

                if (param.InserirMensagemNotificacao)
                {
                    var notiParam = param.CriarMensagemNotificacao(AlteracoesPedido.ITEM_ADICIONAR);
                    svcCmmPedido.CriarMensagemNotificacao(codPedido, notiParam).ThrowWhenFalse();
                }

                result = new ListResponse<int>(lst);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                result = ex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                result = new ListResponse<int>(ex);
            }
            finally
            {
                #region " END "

                // Commit depends on the final response: only a successful one commits, and any
                // other rolls back. When the failure happened before StartTransaction, there is no
                // transaction and nothing is done.
                if (transaction != null)
                {
                    if (result?.Success == true)
                    {
                        options.Unit.CommitTransaction(transaction);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(transaction);
                    }
                }

                #endregion

                // Disconnect comes after commit or rollback, because both of them need the open
                // unit.
                options?.Disconnect();
            }

            return result;
        }

        /// <summary>
        /// Copies the order item codPedidoItem into order param.CodigoPedidoDestino, optionally
        /// with a new quantity, and returns the codes of the created items.
        /// </summary>
        public ListResponse<int> CopiarItem(int codPedidoItem, CopiarItemParam param)
        {
            #region VARS

            ListResponse<int> result = null;
            List<int> lstResult = null;
            string transaction = null;
            var success = false;
            IUnitOptions options = null;

            #endregion

            try
            {
                options = UnitUtils.Create(this.Logger, this.DbSettings);

                var svcPedido = Factory.CriarPedidoService(options);
                var svcItemPedido = Factory.CriarItemPedidoService(options);
                var svcCmmPedido = Factory.CriarComumPedidoService(options);

                #region " PARAM VALIDATION "

                // A null quantity passes this test and keeps the copied quantity, while zero or a
                // negative value stops the copy. Example: 0 fails, null keeps the source quantity,
                // and 2 replaces it.
                if (param.NovaQuantidade <= 0)
                {
                    throw new RuleValidationException("Quantidade inválida!");
                }

                #endregion

                var valParam = new ValidarEdicaoPedidoParam(true);
                svcPedido.ValidarEdicao(param.CodigoPedidoDestino, valParam).ThrowWhenFalse();
                svcPedido.VerificarStatusDelivery(param.CodigoPedidoDestino).ThrowWhenFalse();

                #region " CARREGAMENTO ESTRUTURA E ALTERAÇÕES "

                // The platform comes from param.Origem, using the enum's default value when Origem
                // is null.
                var valItemCopiaParam = new ValidacaoItemCopiaParam
                {
                    Plataforma = param.Origem.GetValueOrDefault().ObterPlataforma()
                };

                var rItem = svcItemPedido.ValidarItemPassivelCopia(codPedidoItem, valItemCopiaParam);
                rItem.ThrowWhenFalse();
                // A successful response can still report that the item cannot be copied. In that
                // case Model is false, and the response message is raised as a rule error.
                if (!rItem.Model)
                {
                    throw new RuleValidationException(rItem.Message);
                }

                // Loading, repricing and recalculation all happen before the transaction opens, so
                // only the insertion below is transactional.
                var rItemEstr = svcItemPedido.CopiarItemEstruturaModel(codPedidoItem, false);
                rItemEstr.ThrowWhenFalse();
                var estr = rItemEstr.Model;

                if (param.NovaQuantidade.HasValue)
                {
                    // The new quantity is set before pricing, so AtribuirPrecoEstrutura and
                    // CalcularValorEstrutura both use it.
                    estr.Principal.Item.Quantidade = param.NovaQuantidade.Value;
                }

                var rAtrPreco = svcItemPedido.AtribuirPrecoEstrutura(estr, param.Valor);
                rAtrPreco.ThrowWhenFalse();
                estr = rAtrPreco.Model;

                var rVal = svcItemPedido.CalcularValorEstrutura(estr);
                rVal.ThrowWhenFalse();
                estr = rVal.Model;


                #endregion

                // The copy parameters are mapped onto an add parameter. CalculaValorItem is then
                // forced on, and AtribuiPrecoTamanho is replaced by the order configuration's
                // setting.
                var newParam = param.MapObject<NovoItemParam>();
                newParam.CalculaValorItem = true;
                var pedConfig = ConfiguracaoFlyweight.GetPedidoConfig();
                newParam.AtribuiPrecoTamanho = pedConfig.CobraPizzaMaiorValor;

                try
                {
                    #region " TRANSACTION "

                    /*
                     * Entre o início e fim do uso da transação, não podem haver chamadas que compartilhem a mesma.
                     */
                    #region " START "

                    transaction = options.Unit.StartTransaction();

                    #endregion

                    // The structure is already priced, but it still passes through
                    // AdicionarItemInternal, which may price it again depending on the flags in
                    // newParam.
                    lstResult = AdicionarItemInternal(options, param.CodigoPedidoDestino, newParam, estr);
                    success = true;

                    #endregion
                }
                finally
                {
                    #region " END "

                    if (transaction != null)
                    {
                        if (success)
                        {
                            options.Unit.CommitTransaction(transaction);
                        }
                        else
                        {
                            options.Unit.RollbackTransaction(transaction);
                        }
                        transaction = null;
                    }

                    #endregion
                }

                if (param.Origem == PedidoOrigens.MOBILE || param.Origem == PedidoOrigens.CardapioDigital)
                {
                    svcPedido.AtualizarTagMobileNovoItem(param.CodigoPedidoDestino).ThrowWhenFalse();
                }

                // Recalculation here is controlled by RecalcularPedido. The mobile tag, queue and
                // notification steps use the same flags as AdicionarItem, and all of these run
                // after the commit.
                if (param.RecalcularPedido)
                {
                    svcPedido.AtualizarValores(param.CodigoPedidoDestino).ThrowWhenFalse();
                }

                if (param.InserirMensagem)
                {
                    svcCmmPedido.GerenciarFilaEnvio(param.CodigoPedidoDestino).ThrowWhenFalse();
                }

                if (param.InserirMensagemNotificacao)
                {
                    var notiParam = param.CriarMensagemNotificacao(AlteracoesPedido.ITEM_ADICIONAR);
                    svcCmmPedido.CriarMensagemNotificacao(param.CodigoPedidoDestino, notiParam).ThrowWhenFalse();
                }

                result = new ListResponse<int>(lstResult);
            }
            catch (RuleValidationException ex)
            {
                // Rule errors, such as an invalid quantity or an item that cannot be copied, are
                // logged by message only.
                this.Logger?.WriteError(ex.Message);
                result = new ListResponse<int>(ex);
            }
            catch (ResponseException ex)
            {
                this.Logger?.WriteResponse(ex.Response);
                result = ex.Response.ToListResponse<int>();
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                result = new ListResponse<int>(ex);
            }
            finally
            {
                options?.Disconnect();
            }

            return result;
        }
    }
}
