/*
 * Saves and reads a product variant's combo structure, made of combo items and the options under
 * each, and builds catalog sync payloads for products and their variants from queued change
 * messages. SalvarCombo takes one moment, then for each combo saves the item through
 * SalvarComboItemInternal and passes the returned item code to SalvarComboItemoOpcaoInternal for
 * each of its options, so options attach to the item saved just before them. Each save snapshots
 * the stored row before mapping, validates, writes, then queues an exclusion, alteration or
 * inclusion on the sync queue. The two sync readers merge the message's changed columns with
 * stored rows and throw CatalogSyncException while a referenced category or size has not yet been
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Produtos
{
    partial class ProdutoService
    {
        #region Salvar

        /// <summary>
        /// Inserts or updates one combo item and returns its code. A Codigo of 0 means a new row
        /// tied to codProdutoDetalhe; any other value must match a stored row or
        /// DBKeyNotFoundException is thrown. For updates the simple properties are cloned before
        /// the DTO is mapped, so the clone holds the old values and later selects the alteration
        /// record; a new row keeps clone null and is queued as an inclusion.
        /// </summary>
        int SalvarComboItemInternal(int codProdutoDetalhe, ServiceAbstractions.Services.Produtos.ProdutoModels.ComboItemDto dto, DateTime momento)
        {
            Consumer.CommonObjects.Responses.IExecutionResponse execResp; CALVONO.Consumer.Data.Entities.COMBOITEM entidade, clone = null;
            if (dto.Codigo == 0)
            {
                entidade = new CALVONO.Consumer.Data.Entities.COMBOITEM()
                {
                    CODIGOPRODUTODETALHE = codProdutoDetalhe,
                    DATAINSERT = momento
                };
            }
            else
            {
                entidade = Options.Unit.ComboItem.Find(dto.Codigo);

                if (entidade == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(dto.Codigo.ToString());

                // The snapshot must be taken before MapperCombo.Map overwrites the row, or the
                // alteration record would compare the new values with themselves.
                clone = entidade.ClonarPropriedadesSimples();

                entidade.DATAUPDATE = momento;
            }

            MapperCombo.Map(dto, entidade);

            // A false Excluido leaves any DATADELETE already on the row untouched here, unlike the
            // option save, which clears it when the option is saved as not deleted.
            if (dto.Excluido)
                entidade.DATADELETE = momento;

            // Validation runs after mapping and deletion stamping, so it checks the final row;
            // ThrowWhenFalse turns a failed check into an exception that ends the whole
            // SalvarCombo loop at this item.
            execResp = entidade.GetValidationResponse();
            execResp.ThrowWhenFalse();

            int codigoComboItem = entidade.CODIGO;

            // An unsaved row still has CODIGO 0. After Add returns the new code the row is read
            // back, so the queue record below is built from the stored row and takes its
            // CODIGOGUID from that read.
            if (entidade.CODIGO == 0)
            {
                codigoComboItem = Options.Unit.ComboItem.Add(entidade);
                entidade = Options.Unit.ComboItem.Find(codigoComboItem);

                if (entidade == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codigoComboItem);
            }
            else
                Options.Unit.ComboItem.Modify(entidade);

            // A new sync queue service is created per call from the shared Options.
            var srv = SrvFactory.CriarFilaSincronizacaoService(Options);

            // Deletion wins over the other two cases: a new item sent with Excluido true is
            // inserted with DATADELETE set and queued only as an exclusion. A non-null clone then
            // marks an update, and the rest are inclusions. Queue failures are only logged; they
            // do not undo the save or change the returned code.
            if (dto.Excluido)
                execResp = srv.RegistrarExclusao(codigoComboItem, new ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.RegistroBase(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItem, entidade.CODIGOGUID, momento));
            else if (clone != null)
                execResp = srv.RegistrarAlteracao(codigoComboItem, new ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.RegistroAlteracao<CALVONO.Consumer.Data.Entities.COMBOITEM>(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItem, entidade.CODIGOGUID, clone, entidade, momento));
            else
                execResp = srv.RegistrarInclusao(codigoComboItem, new ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.RegistroInclusao<CALVONO.Consumer.Data.Entities.COMBOITEM>(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItem, entidade.CODIGOGUID, entidade, momento));

            if (!execResp.Success)
                Logger?.WriteResponse(execResp);

            return codigoComboItem;
        }

        /// <summary>
        /// Inserts or updates one combo option under codComboItem. Unlike the item save, the choice
        /// is made from param.CodigoComboItem: with no value a new row is created under
        /// codComboItem; otherwise the stored option is located by the pair param.CodigoComboItem
        /// and param.CodigoProdutoDetalhe, not by an option code, and a missing pair throws
        /// DBKeyNotFoundException. The update path therefore uses the code inside param, not the
        /// codComboItem argument.
        /// </summary>
        void SalvarComboItemoOpcaoInternal(int codComboItem, ServiceAbstractions.Services.Produtos.ProdutoModels.ComboItemOpcaoDto param, DateTime momento)
        {
            Consumer.CommonObjects.Responses.IExecutionResponse execResp; CALVONO.Consumer.Data.Entities.COMBOITEMOPCAO entidade, clone = null;
            bool isInsert = false;

            if (!param.CodigoComboItem.HasValue)
            {
                isInsert = true;

                entidade = new CALVONO.Consumer.Data.Entities.COMBOITEMOPCAO()
                {
                    CODIGOCOMBOITEM = codComboItem,
                    DATAINSERT = momento
                };
            }
            else
            {
                var param2 = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.COMBOITEMOPCAO>();

                // FindFirst takes the first row matching both key columns; the lambda reads param
                // when the query runs.
                param2.Filter = (r) => r.CODIGOCOMBOITEM == param.CodigoComboItem && r.CODIGOPRODUTODETALHE == param.CodigoProdutoDetalhe;

                entidade = Options.Unit.ComboItemOpcao.FindFirst(param2);

                if (entidade == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException((param.CodigoComboItem).ToString());

                // As with items, the clone is taken before mapping so it keeps the old values for
                // the alteration record.
                clone = entidade.ClonarPropriedadesSimples();

                entidade.DATAUPDATE = momento;
            }

            MapperCombo.Map(param, entidade);

            // Deletion keeps an earlier DATADELETE: an option already deleted at 10:00 and saved
            // again as deleted at 11:00 keeps 10:00. Saving it as not deleted clears the date,
            // which restores the option.
            if (param.Excluido)
            {
                if (!entidade.DATADELETE.HasValue)
                    entidade.DATADELETE = momento;
            }
            else
                entidade.DATADELETE = null;

            // The check runs on the final row, after the deletion date has been set or cleared.
            execResp = entidade.GetValidationResponse();
            execResp.ThrowWhenFalse();

            // isInsert, not CODIGO, picks Add or Modify here; after Add the row is re-read so the
            // queue entries below use the stored CODIGO and CODIGOGUID.
            if (isInsert)
            {
                int codigo = Options.Unit.ComboItemOpcao.Add(entidade);
                entidade = Options.Unit.ComboItemOpcao.Find(codigo);

                if (entidade == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codigo);
            }
            else
                Options.Unit.ComboItemOpcao.Modify(entidade);

            var srv = SrvFactory.CriarFilaSincronizacaoService(Options);

            // The queue key is the option's own CODIGO, not codComboItem. Excluido takes
            // precedence, then a non-null clone marks an update, and the remaining case is an
            // inclusion; a failed queue call is logged only.
            if (param.Excluido)
                execResp = srv.RegistrarExclusao(entidade.CODIGO, new ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.RegistroBase(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItemOpcao, entidade.CODIGOGUID, momento));
            else if (clone != null)
                execResp = srv.RegistrarAlteracao(entidade.CODIGO, new ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.RegistroAlteracao<CALVONO.Consumer.Data.Entities.COMBOITEMOPCAO>(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItemOpcao, entidade.CODIGOGUID, clone, entidade, momento));
            else
                execResp = srv.RegistrarInclusao(entidade.CODIGO, new ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.RegistroInclusao<CALVONO.Consumer.Data.Entities.COMBOITEMOPCAO>(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItemOpcao, entidade.CODIGOGUID, entidade, momento));

            if (!execResp.Success)
                Logger?.WriteResponse(execResp);
        }

        /// <summary>
        /// Saves every combo in param for one product variant. All rows share one moment, taken
        /// from param.Momento or else the database server time, so inserts, updates, deletions and
        /// queue records of one call carry the same timestamp. The first exception stops the loop
        /// and combos after the failing one are not processed; a ResponseException returns its own
        /// response, and any other exception is wrapped into a failed ExecutionResponse.
        /// </summary>
        public Consumer.CommonObjects.Responses.IExecutionResponse SalvarCombo(int codProdutoDetalhe, ServiceAbstractions.Services.Produtos.ProdutoModels.SalvarComboParam param)
        {
            Consumer.CommonObjects.Responses.IExecutionResponse execResp;
            try
            {
                int codComboItem;
                DateTime momento = param.Momento ?? Options.Unit.Db.ObterDataHoraServidor();

                // Items and their options are saved in input order; each option needs the code
                // returned for its item, which is why the item is saved first.
                foreach (var c in param.Combos)
                {
                    codComboItem = SalvarComboItemInternal(codProdutoDetalhe, c.Item, momento);

                    foreach (var op in c.Opcoes)
                        SalvarComboItemoOpcaoInternal(codComboItem, op, momento);
                }

                // A success response is built only after every combo and option has been saved
                // without an exception.
                execResp = new CommonObjects.Responses.ExecutionResponse();
            }
            catch (CommonObjects.Responses.ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                execResp = exc.Response;
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                execResp = new CommonObjects.Responses.ExecutionResponse(exc);
            }

            return execResp;
        }

        #endregion Salvar

        #region Pesquisa

        /// <summary>
        /// Reads every combo item of a variant, ordered by item code, each with its options. Rows
        /// with DATADELETE set are not filtered out here, neither for items nor for options.
        /// </summary>
        public Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto> SelecionarCombos(int codProdutoDetalhe)
        {
            Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto> response;
            ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto comp;
            ServiceAbstractions.Services.Produtos.ProdutoModels.ComboItemOpcaoDto copc;
            // One option query parameter serves all items; its Filter is replaced per item, which
            // works because each option query is enumerated fully before the next item's filter is
            // set.
            var opcParam = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.COMBOITEMOPCAO>();

            try
            {
                var lista = new List<ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto>();
                var comboItemParam = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.COMBOITEM>();

                comboItemParam.Filter = (r) => r.CODIGOPRODUTODETALHE == codProdutoDetalhe;
                comboItemParam.Order = (r) => r.OrderBy(s => s.CODIGO);

                foreach (var item in Options.Unit.ComboItem.Select(comboItemParam))
                {
                    comp = new ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto();
                    comp.Item = MapperCombo.Map(item);
                    comp.Opcoes = new List<ServiceAbstractions.Services.Produtos.ProdutoModels.ComboItemOpcaoDto>();

                    // The lambda captures the current foreach variable, a fresh variable per
                    // iteration, so the filter matches this item's code.
                    opcParam.Filter = (r) => r.CODIGOCOMBOITEM == item.CODIGO;

                    foreach (var opc in Options.Unit.ComboItemOpcao.Select(opcParam))
                    {
                        copc = MapperCombo.Map(opc);
                        comp.Opcoes.Add(copc);
                    }
                    lista.Add(comp);
                }

                response = new CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto>(lista);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                response = new Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ComposicaoComboDto>(exc);
            }

            return response;
        }

        #endregion Pesquisa

        #region Item Sync

        /// <summary>
        /// Returns the lowest price of any variant of a product, or null when
        /// SelecionarPrecosProduto yields nothing. For prices 12.00, 9.50 and 15.00 the result is
        /// 9.50.
        /// </summary>
        decimal? ObterPrecoMinimoProduto(int codProduto)
        {
            decimal? preco = null;
            var precos = Options.Unit.ProdutoDetalhe.SelecionarPrecosProduto(codProduto);
            if (precos.Count() > 0)
                preco = precos.Min();

            return preco;
        }

        /// <summary>
        /// Builds one sync payload per non-deleted variant of a product from a queued product
        /// change, where mensagem.DadosAlteracao is a JSON object of changed columns and
        /// mensagem.CodigoOrigem is the product code. NOME and DESCRICAO are taken only from the
        /// message, while the category, type and unit codes fall back to the stored product when
        /// the message lacks them. The category must have been sent before (ULTIMOENVIOEM set), and
        /// so must each variant's size; otherwise a CatalogSyncException is logged as an error and
        /// returned in the response.
        /// </summary>
        public Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo> ObterProdutoItemsSync(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo> response;
            int? codEtiq = null, codTipoProd = null;
            short? codUnidComerc = null;
            try
            {
                var items = new List<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>();
                // Keys are column names; an absent key means the column did not change, which is
                // why each value below is read with TryGetValue.
                var detalhe = JsonConvert.DeserializeObject<Dictionary<String, Object>>(mensagem.DadosAlteracao);
                var content = new ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo()
                {
                    ProductGuid = new Guid(mensagem.Guid),
                    ProdutoCodigo = mensagem.CodigoOrigem
                };

                object val;

                //dados se presentes, precisam ser atualizados
                if (detalhe.TryGetValue("NOME", out val))
                    content.Nome = val?.ToString();

                if (detalhe.TryGetValue("DESCRICAO", out val))
                    content.Descricao = val?.ToString();

                if (detalhe.TryGetValue("CODIGOETIQUETA", out val))
                    codEtiq = val.ToInt32OrNull();

                if (detalhe.TryGetValue("CODIGOPRODUTOTIPO", out val))
                    codTipoProd = val.ToInt32OrNull();

                if (detalhe.TryGetValue("CODIGOUNIDADECOMERCIAL", out val))
                    codUnidComerc = val.ToInt16OrNull();

                // The stored product is read only when at least one of the three codes is still
                // missing; a missing product then throws DBKeyNotFoundException.
                if (!codEtiq.HasValue || !codTipoProd.HasValue || !codUnidComerc.HasValue)
                {
                    var produto = Options.Unit.Produto.Find(mensagem.CodigoOrigem);

                    if (produto == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(mensagem.CodigoOrigem);

                    if (!codEtiq.HasValue)
                        codEtiq = produto.CODIGOETIQUETA;

                    if (!codTipoProd.HasValue)
                        codTipoProd = produto.CODIGOPRODUTOTIPO;

                    if (!codUnidComerc.HasValue)
                        codUnidComerc = produto.CODIGOUNIDADECOMERCIAL;
                }

                content.TipoProduto = codTipoProd.Value;

                var categoria = Options.Unit.Etiqueta.Find(codEtiq.Value);

                if (categoria == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codEtiq.Value);

                // ULTIMOENVIOEM unset means the category has not been sent to the catalog, so no
                // payload can reference its GUID yet and this product is not built until it has
                // been.
                if (!categoria.ULTIMOENVIOEM.HasValue)
                    throw new CALVONO.Common.CatalogSyncException(categoria.CODIGO, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.Categoria);

                // Guid.Parse needs CODIGOGUID to be a valid GUID string; a bad value goes to the
                // generic catch.
                content.CategoriaGuid = Guid.Parse(categoria.CODIGOGUID);

                var unidade = Options.Unit.UnidadeComercializacao.Find(codUnidComerc.Value);

                if (unidade == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codUnidComerc.Value);

                // The unit supplies only its SIGLA; a missing unit row throws
                // DBKeyNotFoundException.
                content.UnidadeMedida = unidade.SIGLA;

                // The same minimum price, 0 when the product has no prices, goes into every
                // variant's payload.
                var prec = ObterPrecoMinimoProduto(mensagem.CodigoOrigem) ?? 0;
                var pd = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.PRODUTODETALHE>();

                // Variants with DATADELETE set get no payload; PRODUTOTAMANHO is included so the
                // size check below reads the loaded size.
                pd.Filter = (r) => r.CODIGOPRODUTO == mensagem.CodigoOrigem && r.DATADELETE == null;

                pd.SelectOptions.Includes.Add(r => r.PRODUTOTAMANHO);

                foreach (var item in Options.Unit.ProdutoDetalhe.Select(pd))
                {
                    // Each variant's payload starts from a clone of the product fields set above
                    // and then gets its own GUID, code, prices and size.
                    var inclusao = content.Clone();

                    inclusao.Guid = new Guid(item.CODIGOGUID);
                    inclusao.ProdutoDetalheCodigo = item.CODIGO;
                    inclusao.PrecoMinimo = prec;
                    // A null cost is sent as 0.
                    inclusao.PrecoCusto = item.PRECOCUSTO ?? 0;
                    inclusao.PrecoVenda = item.PRECOVENDA;

                    // A variant without a size leaves TamanhoGuid unset; one with a size needs
                    // that size sent first.
                    if (item.PRODUTOTAMANHO != null)
                    {
                        if (!item.PRODUTOTAMANHO.ULTIMOENVIOEM.HasValue)
                            throw new CALVONO.Common.CatalogSyncException(item.PRODUTOTAMANHO.CODIGO, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoTamanho);

                        inclusao.TamanhoGuid = new Guid(item.PRODUTOTAMANHO.CODIGOGUID);
                    }

                    // DESKTOP and MELDANIA map to VendeLocal and VendeOnline.
                    inclusao.VendeLocal = item.DESKTOP;
                    inclusao.VendeOnline = item.MELDANIA;

                    items.Add(inclusao);
                }

                response = new Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>(items);
            }
            catch (Consumer.CommonObjects.Responses.ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                response = exc.Response.ToListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>();
            }
            catch (CALVONO.Common.CatalogSyncException exc)
            {
                Logger?.WriteError(exc.Message);
                response = new Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>(exc);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                response = new Consumer.CommonObjects.Responses.ListResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>(exc);
            }

            return response;
        }

        /// <summary>
        /// Builds the sync payload for one variant from a queued variant change, where
        /// mensagem.CodigoOrigem is the variant code. Prices and sale flags come only from the
        /// message keys; the product code comes from the message or from the stored variant. The
        /// product is then read with its category and unit and must not be discontinued, or
        /// DBKeyNotFoundException is thrown even though the row exists.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo> ObterProdutoDetalheItemSync(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo> response;
            int? codprod = null, codTam = null;
            bool usaTamanho = false;
            try
            {
                var detalhe = JsonConvert.DeserializeObject<Dictionary<String, Object>>(mensagem.DadosAlteracao);
                var content = new ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo()
                {
                    Guid = new Guid(mensagem.Guid),
                    ProdutoDetalheCodigo = mensagem.CodigoOrigem
                };

                object val;

                //dados se presentes, precisam ser atualizados
                if (detalhe.TryGetValue("PRECOCUSTO", out val))
                    content.PrecoCusto = (val != null) ? val.ToDecimalOrNull() : (decimal?)null;

                if (detalhe.TryGetValue("PRECOVENDA", out val))
                    content.PrecoVenda = (val != null) ? val.ToDecimalOrNull() : (decimal?)null;

                if (detalhe.TryGetValue("DESKTOP", out val))
                    content.VendeLocal = (val != null) ? val.ToBooleanOrNull() : (bool?)null;

                if (detalhe.TryGetValue("MELDANIA", out val))
                    content.VendeOnline = (val != null) ? val.ToBooleanOrNull() : (bool?)null;

                //chave guid
                if (detalhe.TryGetValue("CODIGOPRODUTO", out val))
                    codprod = val.ToInt32OrNull();

                // Only a non-null size code turns on usaTamanho. If the key is absent no size code
                // is taken from the message, so no size is looked up and TamanhoGuid stays unset.
                if (detalhe.TryGetValue("CODIGOPRODUTOTAMANHO", out val))
                {
                    if (val != null) // SOMENTE O PRODUTO PODE SER NULL
                    {
                        codTam = val.ToInt32OrNull();
                        usaTamanho = true;
                    }
                    //false, pois se deve atualizar tabela detalhe com tamanho null
                }
                //se faltou alguma chave vai buscar
                if (!codprod.HasValue || (usaTamanho && !codTam.HasValue))
                {
                    var det = Options.Unit.ProdutoDetalhe.Find(mensagem.CodigoOrigem);

                    if (det == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(mensagem.CodigoOrigem);

                    if (!codprod.HasValue)
                        codprod = det.CODIGOPRODUTO;

                    if (usaTamanho && !codprod.HasValue)
                        codTam = det.CODIGOPRODUTOTAMANHO;
                }



                //agora pode buscar as chaves guids que agrupam e referenciam outras tabelas
                var param2 = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.PRODUTOS>();

                // Filtering on DESCONTINUADO makes a discontinued product look not found; the
                // includes load category and unit so the null checks below test loaded
                // navigations.
                param2.Filter = (r) => r.CODIGO == codprod.Value && r.DESCONTINUADO == Consumer.CommonObjects.OpcoesSN.Nao;
                param2.SelectOptions.Includes.Add(r => r.ETIQUETAS);
                param2.SelectOptions.Includes.Add(r => r.UNIDADECOMERCIALIZACAO1);

                var produto = Options.Unit.Produto.FindFirst(param2);

                if (produto == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codprod.Value);

                content.ProductGuid = Guid.Parse(produto.CODIGOGUID);
                content.ProdutoCodigo = produto.CODIGO;
                // The minimum price is looked up with the code of the variant's product.
                decimal prec = ObterPrecoMinimoProduto(produto.CODIGO) ?? 0;

                content.PrecoMinimo = prec;
                content.Nome = produto.NOME;

                content.Descricao = produto.DESCRICAO;

                // A product without a type code, category or unit is treated as a missing key,
                // with GetValueOrDefault putting 0 in the exception when the code itself is null.
                if (!produto.CODIGOPRODUTOTIPO.HasValue)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(produto.CODIGOPRODUTOTIPO.GetValueOrDefault());

                content.TipoProduto = produto.CODIGOPRODUTOTIPO.Value;

                if (produto.ETIQUETAS == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(produto.CODIGOETIQUETA);

                // The category and, below, the size must have been sent before this variant, as in
                // ObterProdutoItemsSync.
                if (!produto.ETIQUETAS.ULTIMOENVIOEM.HasValue)
                    throw new CALVONO.Common.CatalogSyncException(produto.CODIGOETIQUETA, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.Categoria);

                content.CategoriaGuid = Guid.Parse(produto.ETIQUETAS.CODIGOGUID);

                if (produto.UNIDADECOMERCIALIZACAO1 == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(produto.CODIGOUNIDADECOMERCIAL.GetValueOrDefault());

                content.UnidadeMedida = produto.UNIDADECOMERCIALIZACAO1.SIGLA;

                //testa se tem tamanho
                if (codTam.HasValue)
                {
                    var tamanho = Options.Unit.ProdutoTamanho.Find(codTam.Value);

                    if (tamanho == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(codTam.Value);

                    if (!tamanho.ULTIMOENVIOEM.HasValue)
                        throw new CALVONO.Common.CatalogSyncException(tamanho.CODIGO, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoTamanho);

                    content.TamanhoGuid = new Guid(tamanho.CODIGOGUID);
                }

                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>(content);
            }
            catch (Consumer.CommonObjects.Responses.ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                response = exc.Response.ToSingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>();
            }
            catch (CALVONO.Common.CatalogSyncException exc)
            {
                Logger?.WriteError(exc.Message);
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>(exc);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemSyncInfo>(exc);
            }

            return response;
        }
        #endregion
    }
}
