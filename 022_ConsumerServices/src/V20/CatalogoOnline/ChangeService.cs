/*
 * Turns sync-queue messages into ChangeItem payloads for the online catalog, with one public
 * builder per source table: categories, size types, sizes, items (by product or by product
 * detail), item groups from wizard relations, questions and combo items, and item option groups
 * from wizard options and combo options. Each builder parses the message's DadosAlteracao JSON
 * into a column-to-value dictionary and copies the columns it knows into catalog field names. It
 * turns foreign-key codes into the Guids the catalog uses, reading rows through Options.Unit when
 * the message lacks a code. A referenced row must exist, or DBKeyNotFoundException is thrown, and
 * many parents must also have a non-null ULTIMOENVIOEM, or CatalogSyncException names that row and
 * its table. Every builder except CreateDeleteChange catches its own exceptions, logs them and
 * returns them inside the SingleResponse or ListResponse instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.CatalogoOnline;
using Consumer.ServiceAbstractions.Services.CatalogoOnline.Models;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using MeldaNia.Provider.Models.Catalog;
using CatalogEntities = MeldaNia.Provider.Models.CatalogSync.CatalogEntityType;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.CatalogoOnline
{
  /// <summary>
  ///   Serviço que monta os payloads de <b>upsert</b> (mudança de estado) que serão publicados no catálogo online,
  ///   <b>a partir de mensagens da fila de sincronização</b> (<see cref="MensagemInfo"/>).
  /// </summary>
  public class ChangeService : ServiceUnit, IChangeService
  {
    #region ObterPrecoMinimoProduto
    /// <summary>
    ///   Preço mínimo do produto — menor preço de venda entre os preços
    ///   dos produtos detalhe do produto.
    /// </summary>
    /// <param name="codProduto">Código do produto.</param>
    /// <returns>O menor preço dos produtos detalhe do produto; 0 se não houver.</returns>
    private decimal ObterPrecoMinimoProduto(int codProduto)
    {
      // Any guards Min, which throws on an empty sequence, so a product with no prices gives 0.
      // For example, prices 12.50, 9.90 and 15.00 give 9.90.
      var precoVenda = Options.Unit.ProdutoDetalhe.SelecionarPrecosProduto(codProduto);
      return precoVenda.Any()
        ? precoVenda.Min()
        : 0;
    }
    #endregion

    #region CreateChangeItem
    /// <summary>
    ///   Monta o hidratador base de um <see cref="ChangeItem"/> a partir da mensagem da fila.
    /// </summary>
    /// <param name="mensagem">Mensagem da fila.</param>
    /// <param name="catalogEntity">Tipo da entidade no catálogo.</param>
    /// <returns>O <see cref="ChangeItem"/> base (sem os campos da entidade).</returns>
    private static ChangeItem CreateChangeItem(MensagemInfo mensagem, string catalogEntity)
    {
      // EntityId is parsed from the message's Guid string, and new Guid throws on a malformed
      // value. The builders that use this overload catch that and return it as an error response,
      // except CreateDeleteChange, which has no catch.
      return new ChangeItem
             {
               EntityId   = new Guid(mensagem.Guid),
               EntityType = catalogEntity,
               Operation  = mensagem.Operacao
             };
    }

    /// <summary>
    ///   Monta o hidratador base de um <see cref="ChangeItem"/> a partir do Guid da entidade,
    ///   usado em exclusões de entidades filhas apagadas por efeito colateral da pergunta.
    /// </summary>
    /// <param name="guid">Guid da entidade.</param>
    /// <param name="catalogEntity">Tipo da entidade no catálogo.</param>
    /// <param name="operation">Operação a ser realizada.</param>
    /// <returns>O <see cref="ChangeItem"/> base.</returns>
    private static ChangeItem CreateChangeItem(Guid guid, string catalogEntity, string operation)
    {
      // Used where the catalog entity is keyed by a Guid other than the message's own, such as the
      // question's Guid for wizard item groups; callers still pass the message's operation.
      return new ChangeItem
             {
               EntityId   = guid,
               EntityType = catalogEntity,
               Operation  = operation
             };
    }
    #endregion

    #region ResolverVinculoWizard
    /// <summary>
    ///   Resolve o vínculo (produto detalhe + pergunta do wizard) de uma relação de wizard,
    ///   priorizando os dados da alteração da fila e caindo no banco quando necessário.
    /// </summary>
    /// <param name="codOrigem">Código da relação de wizard (WIZARD.CODIGO) no momento do processamento.</param>
    /// <param name="alteracoes">Dados da alteração da fila.</param>
    /// <param name="codprodutodetalhe">Código do produto detalhe (out).</param>
    /// <param name="codwizperg">Código da pergunta do wizard (out).</param>
    private void ResolverVinculoWizard(int codOrigem, Dictionary<string, object> alteracoes, out int codprodutodetalhe, out int codwizperg)
    {
      // A code stays null when its key is missing from the message or holds null, and is then
      // filled from the WIZARD row.
      int? pegCodprodutodetalhe = null;
      int? pegCodwizperg        = null;

      if (alteracoes.TryGetValue("CODIGOPRODUTODETALHE", out var valor) && valor != null)
      {
        pegCodprodutodetalhe = Helper.ToInt32OrNull(valor);
      }

      if (alteracoes.TryGetValue("CODIGOWIZARDPERGUNTA", out valor) && valor != null)
      {
        pegCodwizperg = Helper.ToInt32OrNull(valor);
      }

      if (pegCodprodutodetalhe == null || pegCodwizperg == null)
      {
        // The row is read only when at least one code is still missing, and ??= fills only the
        // missing ones, so a value from the message always wins. For example, a message with
        // CODIGOPRODUTODETALHE 42 and no CODIGOWIZARDPERGUNTA keeps 42 and takes the question code
        // from the row.
        WIZARD wizard = Options.Unit.Wizard.Find(codOrigem);

        if (wizard == null)
        {
          // Without the row a missing code cannot be resolved, so the whole build fails with the
          // relation code.
          throw new DBKeyNotFoundException(codOrigem);
        }

        pegCodprodutodetalhe ??= wizard.CODIGOPRODUTODETALHE;
        pegCodwizperg        ??= wizard.CODIGOWIZARDPERGUNTA;
      }

      // Both callers then load the PRODUTODETALHE and WIZARDPERGUNTAS rows from these codes
      // themselves.
      codprodutodetalhe = pegCodprodutodetalhe.Value;
      codwizperg        = pegCodwizperg.Value;
    }
    #endregion

    #region CreateDeleteChange
    /// <summary>
    ///   Monta o payload mínimo de uma operação de exclusão (<i>delete</i>).
    /// </summary>
    /// <param name="mensagem">Mensagem da fila.</param>
    /// <param name="catalogEntity">Tipo da entidade no catálogo.</param>
    public SingleResponse<ChangeItem> CreateDeleteChange(MensagemInfo mensagem, string catalogEntity)
    {
      // No dictionary is parsed and no row is read: the payload holds only the entity type, the
      // message Guid and the operation. Without a try block, a malformed Guid throws to the caller
      // instead of coming back as an error response.
      return new(CreateChangeItem(mensagem, catalogEntity));
    }
    #endregion

    #region CreateCategoryChange
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateCategoryChange(MensagemInfo mensagem)
    {
      try
      {
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.Category);

        // ExternalId is always sent with the source row code, whatever columns the message holds.
        changeItem.Fields.Add("ExternalId", mensagem.CodigoOrigem);

        // If DadosAlteracao deserializes to null, the next TryGetValue throws and the generic
        // catch turns that into an error response.
        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // Name is sent whenever the DESCRICAO key exists, even with a null value, while ORDEM
        // below is sent only when non-null.
        if (alteracoes.TryGetValue("DESCRICAO", out var valor))
        {
          changeItem.Fields.Add("Name", valor);
        }

        if (alteracoes.TryGetValue("ORDEM", out valor) && valor != null)
        {
          changeItem.Fields.Add("SortIndex", valor);
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        // A ResponseException already carries a response, which is logged and converted to the
        // return type; any other exception goes through WriteException and is wrapped in the
        // response.
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateSizeTypeChange
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateSizeTypeChange(MensagemInfo mensagem)
    {
      try
      {
        // Same shape as the category builder: ExternalId always, Name whenever DESCRICAO is
        // present.
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.SizeType);

        changeItem.Fields.Add("ExternalId", mensagem.CodigoOrigem);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        if (alteracoes.TryGetValue("DESCRICAO", out var valor))
        {
          changeItem.Fields.Add("Name", valor);
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateSizeChange
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateSizeChange(MensagemInfo mensagem)
    {
      try
      {
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.Size);

        changeItem.Fields.Add("ExternalId", mensagem.CodigoOrigem);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        if (alteracoes.TryGetValue("DESCRICAO", out var valor))
        {
          changeItem.Fields.Add("Name", valor);
        }

        // Name, Acronym and MaxQtyParts are each copied raw, null included, whenever their key is
        // present.
        if (alteracoes.TryGetValue("SIGLA", out valor))
        {
          changeItem.Fields.Add("Acronym", valor);
        }

        if (alteracoes.TryGetValue("QTDMAXIMAPARTES", out valor))
        {
          changeItem.Fields.Add("MaxQtyParts", valor);
        }

        // The size-type code comes from the message first; on insert with the key absent or null
        // it is read from the PRODUTOTAMANHO row. On other operations without the key, SizeTypeId
        // is simply not sent.
        int? codigoProdutoPersonalizado = null;

        if (alteracoes.TryGetValue("CODIGOPRODUTOPERSONALIZADO", out valor))
        {
          codigoProdutoPersonalizado = Helper.ToInt32OrNull(valor);
        }

        if (mensagem.Operacao == OperacoesSincronizacao.Insert && codigoProdutoPersonalizado == null)
        {
          PRODUTOTAMANHO produtoTamanho = Options.Unit.ProdutoTamanho.Find(mensagem.CodigoOrigem);

          if (produtoTamanho == null)
          {
            throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
          }

          codigoProdutoPersonalizado = produtoTamanho.CODIGOPRODUTOPERSONALIZADO;
        }

        if (codigoProdutoPersonalizado != null)
        {
          PRODUTOPERSONALIZADO produtoPersonalizado = Options.Unit.ProdutoPersonalizado.Find(codigoProdutoPersonalizado.Value);

          if (produtoPersonalizado == null)
          {
            throw new DBKeyNotFoundException(codigoProdutoPersonalizado.Value);
          }

          // The parent size type must have ULTIMOENVIOEM set before its Guid is referenced;
          // otherwise CatalogSyncException names that row and table.
          if (produtoPersonalizado.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produtoPersonalizado.CODIGO, TabelasCatalogoOnline.ProdutoPersonalizado);
          }

          // SizeTypeId is the parent's CODIGOGUID, so the catalog link is by Guid, not by code.
          changeItem.Fields.Add("SizeTypeId", Guid.Parse(produtoPersonalizado.CODIGOGUID));
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        // CatalogSyncException is logged by its message only, through WriteError rather than
        // WriteException.
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemChangesByProduct
    /// <inheritdoc />
    public ListResponse<ChangeItem> CreateItemChangesByProduct(MensagemInfo mensagem)
    {
      try
      {
        var changesList = new List<ChangeItem>();

        // These values are shared by every item of the product, so they are resolved once, before
        // the loop.
        int?    codEtiqueta          = null;
        int?    codProdutoTipo       = null;
        short?  codUnidadeComercial  = null;
        Guid?   fatherCategoryIdGuid = null;
        string  siglaUnidadeCom      = null;

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // Presence is tracked apart from value, so a key sent as null still reaches the catalog as
        // a null Name or Description.
        bool hasName        = alteracoes.TryGetValue("NOME", out var nome);
        bool hasDescription = alteracoes.TryGetValue("DESCRICAO", out var descricao);

        if (alteracoes.TryGetValue("CODIGOETIQUETA", out var valor))
        {
          codEtiqueta = Helper.ToInt32OrNull(valor);
        }

        if (alteracoes.TryGetValue("CODIGOPRODUTOTIPO", out valor))
        {
          codProdutoTipo = Helper.ToInt32OrNull(valor);
        }

        if (alteracoes.TryGetValue("CODIGOUNIDADECOMERCIAL", out valor) && valor != null)
        {
          codUnidadeComercial = Helper.ToInt16OrNull(valor);
        }

        // On insert any missing code is filled from the PRODUTOS row, and ??= keeps codes already
        // given in the message. On update, an absent code just leaves its field out.
        if (mensagem.Operacao == OperacoesSincronizacao.Insert && (codEtiqueta == null || codProdutoTipo == null || codUnidadeComercial == null))
        {
          PRODUTOS produto = Options.Unit.Produto.Find(mensagem.CodigoOrigem);

          if (produto == null)
          {
            throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
          }

          codEtiqueta          ??= produto.CODIGOETIQUETA;
          codProdutoTipo       ??= produto.CODIGOPRODUTOTIPO;
          codUnidadeComercial  ??= produto.CODIGOUNIDADECOMERCIAL;
        }

        if (codEtiqueta != null)
        {
          ETIQUETAS etiqueta = Options.Unit.Etiqueta.Find(codEtiqueta.Value);

          if (etiqueta == null)
          {
            throw new DBKeyNotFoundException(codEtiqueta.Value);
          }

          // The label becomes the parent category, so its row must have ULTIMOENVIOEM set or the
          // whole product fails with CatalogSyncException.
          if (etiqueta.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(etiqueta.CODIGO, TabelasCatalogoOnline.Categoria);
          }

          fatherCategoryIdGuid = Guid.Parse(etiqueta.CODIGOGUID);
        }

        // The measure unit is sent by its SIGLA; this row has no ULTIMOENVIOEM check.
        if (codUnidadeComercial != null)
        {
          UNIDADECOMERCIALIZACAO unidadeCom = Options.Unit.UnidadeComercializacao.Find(codUnidadeComercial.Value);

          if (unidadeCom == null)
          {
            throw new DBKeyNotFoundException(codUnidadeComercial.Value);
          }

          siglaUnidadeCom = unidadeCom.SIGLA;
        }

        // Computed once for the product and copied to every item, so all details of one product
        // carry the same MinPrice.
        var menorPreco = ObterPrecoMinimoProduto(mensagem.CodigoOrigem);

        // Only details with DATADELETE null produce items. For example, product 10 with details
        // 101 and 102, where 102 is deleted, yields one ChangeItem; a product with no live details
        // yields a successful empty list.
        foreach (PRODUTODETALHE produtoDetalhe in Options.Unit.ProdutoDetalhe.Select(new EFSelectParam<PRODUTODETALHE>
                                                                                     {
                                                                                       Filter = r => (r.CODIGOPRODUTO == mensagem.CodigoOrigem)
                                                                                                  && (r.DATADELETE    == null),
                                                                                       SelectOptions =
                                                                                       {
                                                                                         Includes =
                                                                                         {
                                                                                           r => r.PRODUTOTAMANHO
                                                                                         }
                                                                                       }
                                                                                     }))
        {
          // Each item is keyed by the detail's own Guid, not the message's, and takes the
          // message's operation.
          var changeItem = new ChangeItem
                           {
                             EntityId   = new Guid(produtoDetalhe.CODIGOGUID),
                             EntityType = CatalogEntities.Item,
                             Operation  = mensagem.Operacao
                           };

          changeItem.Fields.Add("ProductDetailsExternalId", produtoDetalhe.CODIGO);
          changeItem.Fields.Add("ProductExternalId", mensagem.CodigoOrigem);
          changeItem.Fields.Add("MinPrice", menorPreco);
          // Paused is true when DATAPAUSADO holds any value.
          changeItem.Fields.Add("Paused", produtoDetalhe.DATAPAUSADO != null);

          if (hasName)
          {
            changeItem.Fields.Add("Name", nome);
          }

          if (hasDescription)
          {
            changeItem.Fields.Add("Description", descricao);
          }

          if (fatherCategoryIdGuid != null)
          {
            changeItem.Fields.Add("CategoryId", fatherCategoryIdGuid);
          }

          if (codProdutoTipo != null)
          {
            // ItemTypeId carries the raw type code, not a Guid.
            changeItem.Fields.Add("ItemTypeId", codProdutoTipo);
          }

          if (siglaUnidadeCom != null)
          {
            changeItem.Fields.Add("MeasureUnit", siglaUnidadeCom);
          }

          // InternalOnly is looked up per detail, so it can differ between items of the same
          // product.
          var internalOnly = Options.Unit.ProdutoDetalhe.VerificarApenasInterno(produtoDetalhe.CODIGO);

          changeItem.Fields.Add("InternalOnly", internalOnly);

          changesList.Add(changeItem);
        }

        return new(changesList);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToListResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemChangeByProductDetail
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateItemChangeByProductDetail(MensagemInfo mensagem)
    {
      // Holds the owning product code: from CODIGOPRODUTO when present, otherwise from the detail
      // row further down.
      int? codprod = null;

      try
      {
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.Item);

        changeItem.Fields.Add("ProductDetailsExternalId", mensagem.CodigoOrigem);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // The prices and the SellLocal and SellOnline flags are copied raw whenever their keys are
        // present.
        if (alteracoes.TryGetValue("PRECOCUSTO", out var valor))
        {
          changeItem.Fields.Add("CostPrice", valor);
        }

        if (alteracoes.TryGetValue("PRECOVENDA", out valor))
        {
          changeItem.Fields.Add("SalePrice", valor);
        }

        if (alteracoes.TryGetValue("DESKTOP", out valor))
        {
          changeItem.Fields.Add("SellLocal", valor);
        }

        if (alteracoes.TryGetValue("MELDANIA", out valor))
        {
          changeItem.Fields.Add("SellOnline", valor);
        }

        if (alteracoes.TryGetValue("DATAPAUSADO", out valor))
        {
          // Paused is derived rather than copied: true when the DATAPAUSADO value converts to a
          // date, false otherwise.
          var hasPausedDate = Helper.ToDateTimeOrNull(valor).HasValue;

          changeItem.Fields.Add("Paused", hasPausedDate);
        }

        if (alteracoes.TryGetValue("CODIGOPRODUTO", out valor))
        {
          codprod = Helper.ToInt32OrNull(valor);
        }

        // possuiCampoCodpt records whether the key existed at all, apart from its value, for the
        // insert fallback below.
        int? codPT = null;
        bool possuiCampoCodpt = false;

        if (alteracoes.TryGetValue("CODIGOPRODUTOTAMANHO", out valor))
        {
          codPT = Helper.ToInt32OrNull(valor);

          possuiCampoCodpt = true;
        }

        // The detail row is read on every operation, not only on insert, because InternalOnly uses
        // its code and the product fallback uses its CODIGOPRODUTO; a missing row fails the build.
        PRODUTODETALHE produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(mensagem.CodigoOrigem);

        if (produtoDetalhe == null)
        {
          throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
        }

        if (mensagem.Operacao == OperacoesSincronizacao.Insert)
        {
          codprod ??= produtoDetalhe.CODIGOPRODUTO;

          // The size is read back from the row only when the message lacks the
          // CODIGOPRODUTOTAMANHO key. A key present with a null value keeps codPT null, so SizeId
          // is not sent.
          if (!possuiCampoCodpt)
          {
            codPT = produtoDetalhe.CODIGOPRODUTOTAMANHO;
          }
        }

        var internalOnly = Options.Unit.ProdutoDetalhe.VerificarApenasInterno(produtoDetalhe.CODIGO);

        changeItem.Fields.Add("InternalOnly", internalOnly);

        // On update without CODIGOPRODUTO the product code still comes from the row, so MinPrice
        // is computed for every change.
        codprod ??= produtoDetalhe.CODIGOPRODUTO;

        var menorPreco = ObterPrecoMinimoProduto(codprod.Value);

        changeItem.Fields.Add("MinPrice", menorPreco);

        // On insert the whole product context is sent: product code and Guid, name, description,
        // type, category and measure unit, read through one query that also loads the label and
        // unit rows.
        if (mensagem.Operacao == OperacoesSincronizacao.Insert)
        {
          PRODUTOS produto = Options.Unit.Produto
                                    .FindFirst(new EFFilterParam<PRODUTOS>
                                               {
                                                 Filter        = r => r.CODIGO == codprod.Value,
                                                 SelectOptions =
                                                 {
                                                   Includes =
                                                   {
                                                     r => r.ETIQUETAS,
                                                     r => r.UNIDADECOMERCIALIZACAO1
                                                   }
                                                 }
                                               });

          if (produto == null)
          {
            throw new DBKeyNotFoundException(codprod.Value);
          }

          changeItem.Fields.Add("ProductExternalId", produto.CODIGO);
          changeItem.Fields.Add("ProductId", new Guid(produto.CODIGOGUID));
          changeItem.Fields.Add("Name", produto.NOME);
          changeItem.Fields.Add("Description", produto.DESCRICAO);

          // An insert needs a product type; without one the build fails.
          if (produto.CODIGOPRODUTOTIPO == null)
          {
            throw new DBKeyNotFoundException(0);
          }

          changeItem.Fields.Add("ItemTypeId", produto.CODIGOPRODUTOTIPO.Value);

          // A null ETIQUETAS navigation fails the insert with the product's label code.
          if (produto.ETIQUETAS == null)
          {
            throw new DBKeyNotFoundException(produto.CODIGOETIQUETA);
          }

          // As in the by-product path, the label must have ULTIMOENVIOEM set before it becomes
          // CategoryId.
          if (produto.ETIQUETAS.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produto.CODIGOETIQUETA, TabelasCatalogoOnline.Categoria);
          }

          changeItem.Fields.Add("CategoryId", Guid.Parse(produto.ETIQUETAS.CODIGOGUID));

          if (produto.UNIDADECOMERCIALIZACAO1 == null)
          {
            throw new DBKeyNotFoundException(produto.CODIGOUNIDADECOMERCIAL.GetValueOrDefault());
          }

          changeItem.Fields.Add("MeasureUnit", produto.UNIDADECOMERCIALIZACAO1.SIGLA);
        }

        // codPT comes from the message, or on insert with the key absent from the row; the size
        // must exist and have ULTIMOENVIOEM set before SizeId is sent.
        if (codPT != null)
        {
          PRODUTOTAMANHO produtoTamanho = Options.Unit.ProdutoTamanho.Find(codPT.Value);

          if (produtoTamanho == null)
          {
            throw new DBKeyNotFoundException(codPT.Value);
          }

          if (produtoTamanho.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produtoTamanho.CODIGO, TabelasCatalogoOnline.ProdutoTamanho);
          }

          changeItem.Fields.Add("SizeId", new Guid(produtoTamanho.CODIGOGUID));
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemGroupChangeByWizard
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateItemGroupChangeByWizard(MensagemInfo mensagem)
    {
      try
      {
        // The EntityId set here is replaced below by the question's Guid, but the message Guid is
        // still parsed here, so a malformed one fails the build.
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.ItemGroup);

        // Every item group built in this class uses GroupingType.Combo.
        changeItem.Fields.Add("GroupingType", GroupingType.Combo);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // SortIndex is copied raw, null included, whenever ORDEM is present.
        if (alteracoes.TryGetValue("ORDEM", out var valor))
        {
          changeItem.Fields.Add("SortIndex", valor);
        }

        ResolverVinculoWizard(mensagem.CodigoOrigem, alteracoes, out var codprodutodetalhe, out var codwizperg);

        PRODUTODETALHE produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codprodutodetalhe);

        if (produtoDetalhe == null)
        {
          throw new DBKeyNotFoundException(codprodutodetalhe);
        }

        // The product detail must have ULTIMOENVIOEM set; the question row below is read without
        // that check.
        if (produtoDetalhe.ULTIMOENVIOEM == null)
        {
          throw new CatalogSyncException(produtoDetalhe.CODIGO, TabelasCatalogoOnline.ProdutoDetalhe);
        }

        changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalhe.CODIGOGUID));

        WIZARDPERGUNTAS pergunta = Options.Unit.WizardPergunta.Find(codwizperg);

        if (pergunta == null)
        {
          throw new DBKeyNotFoundException(codwizperg);
        }

        // The item group is keyed by the question's Guid, so every wizard relation of one question
        // targets the same group and ItemId tells which item each links.
        changeItem.EntityId = new Guid(pergunta.CODIGOGUID);
        changeItem.Fields.Add("QuestionExternalId", pergunta.CODIGO);

        changeItem.Fields.Add("Name", pergunta.DESCRICAO);
        changeItem.Fields.Add("Description", pergunta.DESCRICAO);
        changeItem.Fields.Add("MinQtyAnswer", pergunta.QTDRESPOSTASMIN);
        changeItem.Fields.Add("MaxQtyAnswer", pergunta.QTDRESPOSTASMAX);
        changeItem.Fields.Add("MinQtyItems", pergunta.QTDITENSMIN);
        changeItem.Fields.Add("MaxQtyItems", pergunta.QTDITENSMAX);
        // IsRequired comes from the stored question: true when either minimum is above zero. For
        // example, QTDRESPOSTASMIN 0 and QTDITENSMIN 2 give true; both 0 give false.
        changeItem.Fields.Add("IsRequired", (pergunta.QTDRESPOSTASMIN > 0) || (pergunta.QTDITENSMIN > 0));

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemGroupDeleteChangeByWizard
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateItemGroupDeleteChangeByWizard(MensagemInfo mensagem)
    {
      try
      {
        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // The link is resolved as for the upsert: message values first, the WIZARD row only for a
        // missing code.
        ResolverVinculoWizard(mensagem.CodigoOrigem, alteracoes, out var codprodutodetalhe, out var codwizperg);

        // The question is read before the detail, so when both are missing the question code is
        // the one reported. Neither row is checked for ULTIMOENVIOEM here.
        WIZARDPERGUNTAS pergunta = Options.Unit.WizardPergunta.Find(codwizperg);

        if (pergunta == null)
        {
          throw new DBKeyNotFoundException(codwizperg);
        }

        PRODUTODETALHE produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codprodutodetalhe);

        if (produtoDetalhe == null)
        {
          throw new DBKeyNotFoundException(codprodutodetalhe);
        }

        // Keyed by the question's Guid, as in the upsert, with ItemId naming the linked item.
        var changeItem = CreateChangeItem(new Guid(pergunta.CODIGOGUID), CatalogEntities.ItemGroup, mensagem.Operacao);

        changeItem.Fields.Add("GroupingType", GroupingType.Combo);
        changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalhe.CODIGOGUID));

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemGroupDeleteChangesByPergunta
    /// <inheritdoc />
    public ListResponse<ChangeItem> CreateItemGroupDeleteChangesByPergunta(MensagemInfo mensagem)
    {
      try
      {
        var changesList = new List<ChangeItem>();

        // Finds every wizard relation of the question with DATADELETE null, loading each
        // relation's detail through PRODUTODETALHEWIZARD.
        var wizards = Options.Unit.Wizard.Select(new EFSelectParam<WIZARD>
                                                 {
                                                   Filter = r => (r.CODIGOWIZARDPERGUNTA == mensagem.CodigoOrigem)
                                                              && (r.DATADELETE           == null),
                                                   SelectOptions =
                                                   {
                                                     Includes =
                                                     {
                                                       r => r.PRODUTODETALHEWIZARD,
                                                       r => r.PRODUTODETALHEWIZARD.PRODUTODETALHE
                                                     }
                                                   }
                                                 });

        foreach (WIZARD wizard in wizards)
        {
          PRODUTODETALHE produtoDetalhe = wizard.PRODUTODETALHEWIZARD?.PRODUTODETALHE;

          // A relation whose detail cannot be reached is logged as an alert and skipped, so one
          // missing row does not stop the rest. For example, a question linked to details A, B and
          // a missing C yields two changes and one alert.
          if (produtoDetalhe == null)
          {
            Logger?.WriteAlert($"Produto detalhe {wizard.CODIGOPRODUTODETALHE} não localizado: vínculo (wizard {wizard.CODIGO}) ignorado na exclusão da pergunta {mensagem.CodigoOrigem}");
            continue;
          }

          // All changes share the message Guid as EntityId and differ only in ItemId. The Guid is
          // parsed inside the loop, so with no relations nothing is parsed and an empty list is
          // returned.
          var changeItem = CreateChangeItem(new Guid(mensagem.Guid), CatalogEntities.ItemGroup, mensagem.Operacao);

          changeItem.Fields.Add("GroupingType", GroupingType.Combo);
          changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalhe.CODIGOGUID));

          changesList.Add(changeItem);
        }

        return new(changesList);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToListResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemGroupChangesByPergunta
    /// <inheritdoc />
    public ListResponse<ItemGroupPerguntaChange> CreateItemGroupChangesByPergunta(MensagemInfo mensagem)
    {
      try
      {
        var changesList = new List<ItemGroupPerguntaChange>();

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // Each key's presence is kept apart from its value, so a column sent as null is still
        // forwarded, while an absent column leaves its field out.
        bool hasDescricao       = alteracoes.TryGetValue("DESCRICAO", out var descricao);
        bool hasQtdrespostasmin = alteracoes.TryGetValue("QTDRESPOSTASMIN", out var qtdrespostasmin);
        bool hasQtdrespostasmax = alteracoes.TryGetValue("QTDRESPOSTASMAX", out var qtdrespostasmax);
        bool hasQtditensmin     = alteracoes.TryGetValue("QTDITENSMIN", out var qtditensmin);
        bool hasQtditensmax     = alteracoes.TryGetValue("QTDITENSMAX", out var qtditensmax);
        // This is computed from the values in the message, with a null value counting as 0; a key
        // missing from the message takes the stored value of the question. For example,
        // QTDRESPOSTASMIN 0 and QTDITENSMIN 1.5 give true. It is only sent when
        // one of the two keys was in the message.
        WIZARDPERGUNTAS perguntaAtual = (hasQtdrespostasmin != hasQtditensmin) ? Options.Unit.WizardPergunta.Find(mensagem.CodigoOrigem) : null;
        // The stored question is read only when exactly one of QTDRESPOSTASMIN and QTDITENSMIN is
        // in the message; with both there is nothing to fall back on, and with neither IsRequired
        // is not sent. If that row is missing, the lifted comparison on a null value yields false.
        bool isRequired         = (hasQtdrespostasmin ? ((qtdrespostasmin != null ? Helper.ToInt16OrNull(qtdrespostasmin) : 0) > 0) : (perguntaAtual?.QTDRESPOSTASMIN > 0)) || (hasQtditensmin ? ((qtditensmin != null ?Helper.ToDecimal(qtditensmin) : 0) > 0) : (perguntaAtual?.QTDITENSMIN > 0));

        // Same query as the delete path: relations of the question with DATADELETE null, with
        // their details.
        var wizards = Options.Unit.Wizard.Select(new EFSelectParam<WIZARD>
                                                 {
                                                   Filter = r => (r.CODIGOWIZARDPERGUNTA == mensagem.CodigoOrigem)
                                                              && (r.DATADELETE           == null),
                                                   SelectOptions =
                                                   {
                                                     Includes =
                                                     {
                                                       r => r.PRODUTODETALHEWIZARD,
                                                       r => r.PRODUTODETALHEWIZARD.PRODUTODETALHE
                                                     }
                                                   }
                                                 });

        foreach (WIZARD wizard in wizards)
        {
          var changeItem = new ChangeItem
                           {
                             EntityId   = new Guid(mensagem.Guid),
                             EntityType = CatalogEntities.ItemGroup,
                             Operation  = mensagem.Operacao
                           };

          changeItem.Fields.Add("GroupingType", GroupingType.Combo);
          // QuestionExternalId and SortIndex come from each relation row, so SortIndex can differ
          // between items of one question.
          changeItem.Fields.Add("QuestionExternalId", wizard.CODIGOWIZARDPERGUNTA);
          changeItem.Fields.Add("SortIndex", wizard.ORDEM);

          if (hasDescricao)
          {
            changeItem.Fields.Add("Name", descricao);
            changeItem.Fields.Add("Description", descricao);
          }

          if (hasQtdrespostasmin)
          {
            changeItem.Fields.Add("MinQtyAnswer", qtdrespostasmin);
          }

          if (hasQtdrespostasmax)
          {
            changeItem.Fields.Add("MaxQtyAnswer", qtdrespostasmax);
          }

          if (hasQtditensmin)
          {
            changeItem.Fields.Add("MinQtyItems", qtditensmin);
          }

          if (hasQtditensmax)
          {
            changeItem.Fields.Add("MaxQtyItems", qtditensmax);
          }

          if (hasQtdrespostasmin || hasQtditensmin)
          {
            changeItem.Fields.Add("IsRequired", isRequired);
          }

          // Fields are added before this check. A relation without a reachable detail is logged
          // and skipped, while a detail without ULTIMOENVIOEM throws and fails the whole list.
          PRODUTODETALHE produtoDetalhe = wizard.PRODUTODETALHEWIZARD?.PRODUTODETALHE;

          if (produtoDetalhe == null)
          {
            Logger?.WriteAlert($"Produto detalhe {wizard.CODIGOPRODUTODETALHE} não localizado: vínculo (wizard {wizard.CODIGO}) ignorado na alteração da pergunta {mensagem.CodigoOrigem}");
            continue;
          }

          if (produtoDetalhe.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produtoDetalhe.CODIGO, TabelasCatalogoOnline.ProdutoDetalhe);
          }

          changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalhe.CODIGOGUID));

          // CodigoWizard carries each relation's code back to the caller together with its change.
          var change = new ItemGroupPerguntaChange
                       {
                         Change       = changeItem,
                         CodigoWizard = wizard.CODIGO
                       };

          changesList.Add(change);
        }

        return new(changesList);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToListResponse<ItemGroupPerguntaChange>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemGroupChangeByComboItem
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateItemGroupChangeByComboItem(MensagemInfo mensagem)
    {
      try
      {
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.ItemGroup);

        changeItem.Fields.Add("GroupingType", GroupingType.Combo);
        // GroupExternalId is the combo item's own code; EntityId stays the message Guid.
        changeItem.Fields.Add("GroupExternalId", mensagem.CodigoOrigem);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // Name and Description are both set from NOME, and only when it is non-null; OBRIGATORIO
        // is passed through as given when non-null.
        if (alteracoes.TryGetValue("NOME", out var valor) && valor != null)
        {
          changeItem.Fields.Add("Name", valor);
          changeItem.Fields.Add("Description", valor);
        }

        if (alteracoes.TryGetValue("OBRIGATORIO", out valor) && valor != null)
        {
          changeItem.Fields.Add("IsRequired", valor);
        }

        int? codigoProdutoDetalhe = null;

        if (alteracoes.TryGetValue("CODIGOPRODUTODETALHE", out valor) && valor != null)
        {
          codigoProdutoDetalhe = Helper.ToInt32OrNull(valor);
        }

        // On insert without a detail code, the code is read from the COMBOITEM row; on update, an
        // absent or null code leaves ItemId out.
        if (mensagem.Operacao == OperacoesSincronizacao.Insert && codigoProdutoDetalhe == null)
        {
          COMBOITEM comboItem = Options.Unit.ComboItem.Find(mensagem.CodigoOrigem);

          if (comboItem == null)
          {
            throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
          }

          codigoProdutoDetalhe = comboItem.CODIGOPRODUTODETALHE;
        }

        if (codigoProdutoDetalhe != null)
        {
          PRODUTODETALHE produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codigoProdutoDetalhe.Value);

          if (produtoDetalhe == null)
          {
            throw new DBKeyNotFoundException(codigoProdutoDetalhe.Value);
          }

          // The linked detail must have ULTIMOENVIOEM set before its Guid becomes ItemId.
          if (produtoDetalhe.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produtoDetalhe.CODIGO, TabelasCatalogoOnline.ProdutoDetalhe);
          }

          changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalhe.CODIGOGUID));
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemOptionGroupChangeByWizardOption
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateItemOptionGroupChangeByWizardOption(MensagemInfo mensagem)
    {
      try
      {
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.ItemOptionGroup);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // Each descriptive, quantity and price column is copied raw, null included, whenever its
        // key is present.
        if (alteracoes.TryGetValue("DESCRICAO", out var valor))
        {
          changeItem.Fields.Add("Description", valor);
        }

        if (alteracoes.TryGetValue("OBSERVACAO", out valor))
        {
          changeItem.Fields.Add("AnswerForCustomer", valor);
        }

        if (alteracoes.TryGetValue("OBSERVACAOCUPOM", out valor))
        {
          changeItem.Fields.Add("AnswerForMerchant", valor);
        }

        if (alteracoes.TryGetValue("QTDMIN", out valor))
        {
          changeItem.Fields.Add("MinQty", valor);
        }

        if (alteracoes.TryGetValue("QTDMAX", out valor))
        {
          changeItem.Fields.Add("MaxQty", valor);
        }

        if (alteracoes.TryGetValue("MULTIPLODE", out valor))
        {
          changeItem.Fields.Add("MultipleOf", valor);
        }

        if (alteracoes.TryGetValue("PRECOPROMO", out valor))
        {
          changeItem.Fields.Add("PromoPrice", valor);
        }

        int? codwizperg         = null;
        int? codigoProdutoDetalhe = null;

        if (alteracoes.TryGetValue("CODIGOWIZARDPERGUNTA", out valor) && valor != null)
        {
          codwizperg = Helper.ToInt32OrNull(valor);
        }

        // Presence matters for the detail: a key sent as null means no detail, so no ItemId or
        // Price, while an absent key means read it from the row.
        bool hasCodigoProdutoDetalhe = alteracoes.TryGetValue("CODIGOPRODUTODETALHE", out valor);

        if (hasCodigoProdutoDetalhe && valor != null)
        {
          codigoProdutoDetalhe = Helper.ToInt32OrNull(valor);
        }

        // Unlike the size, item and combo builders, this fallback runs on any operation: the
        // WIZARDOPCOES row is read when the question code is missing or null or the detail key is
        // absent. For example, an update carrying only DESCRICAO reads the row for both codes.
        if (codwizperg == null || !hasCodigoProdutoDetalhe)
        {
          WIZARDOPCOES wizardOpcao = Options.Unit.WizardOpcao.Find(mensagem.CodigoOrigem);

          if (wizardOpcao == null)
          {
            throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
          }

          codwizperg            ??= wizardOpcao.CODIGOWIZARDPERGUNTA;

          if (!hasCodigoProdutoDetalhe)
          {
            codigoProdutoDetalhe = wizardOpcao.CODIGOPRODUTODETALHE;
          }
        }

        if (codigoProdutoDetalhe != null)
        {
          PRODUTODETALHE produtoDetalheOpcao = Options.Unit.ProdutoDetalhe.Find(codigoProdutoDetalhe.Value);

          if (produtoDetalheOpcao == null)
          {
            throw new DBKeyNotFoundException(codigoProdutoDetalhe.Value);
          }

          if (produtoDetalheOpcao.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produtoDetalheOpcao.CODIGO, TabelasCatalogoOnline.ProdutoDetalhe);
          }

          changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalheOpcao.CODIGOGUID));
          // Price is the detail's stored PRECOVENDA, not a value from the message.
          changeItem.Fields.Add("Price", produtoDetalheOpcao.PRECOVENDA);
        }

        // The detail is checked before the question, so when both lack ULTIMOENVIOEM the detail is
        // the one reported.
        if (codwizperg != null)
        {
          WIZARDPERGUNTAS pergunta = Options.Unit.WizardPergunta.Find(codwizperg.Value);

          if (pergunta == null)
          {
            throw new DBKeyNotFoundException(codwizperg.Value);
          }

          if (pergunta.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(pergunta.CODIGO, TabelasCatalogoOnline.WizardPergunta);
          }

          // ItemGroupId is the question's Guid, the same key the wizard item-group builders use as
          // EntityId.
          changeItem.Fields.Add("ItemGroupId", Guid.Parse(pergunta.CODIGOGUID));
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion

    #region CreateItemOptionGroupChangeByComboOption
    /// <inheritdoc />
    public SingleResponse<ChangeItem> CreateItemOptionGroupChangeByComboOption(MensagemInfo mensagem)
    {
      try
      {
        var changeItem = CreateChangeItem(mensagem, CatalogEntities.ItemOptionGroup);

        // OptionExternalId is the combo option's own code.
        changeItem.Fields.Add("OptionExternalId", mensagem.CodigoOrigem);

        var alteracoes = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

        // Quantity and the combo price PRECONOCOMBO are copied raw whenever their keys are
        // present.
        if (alteracoes.TryGetValue("QUANTIDADE", out var valor))
        {
          changeItem.Fields.Add("Quantity", valor);
        }

        if (alteracoes.TryGetValue("PRECONOCOMBO", out valor))
        {
          changeItem.Fields.Add("Price", valor);
        }

        int? codigoComboItem      = null;
        int? codigoProdutoDetalhe = null;

        if (alteracoes.TryGetValue("CODIGOCOMBOITEM", out valor) && valor != null)
        {
          codigoComboItem = Helper.ToInt32OrNull(valor);
        }

        // As for wizard options, a detail key sent as null means no ItemId, while an absent key
        // allows the row fallback.
        bool hasCodigoProdutoDetalhe = alteracoes.TryGetValue("CODIGOPRODUTODETALHE", out valor);

        if (hasCodigoProdutoDetalhe && valor != null)
        {
          codigoProdutoDetalhe = Helper.ToInt32OrNull(valor);
        }

        // Here the COMBOITEMOPCAO fallback runs only on insert; on update, missing codes just
        // leave ItemGroupId or ItemId out.
        if (mensagem.Operacao == OperacoesSincronizacao.Insert && (codigoComboItem == null || !hasCodigoProdutoDetalhe))
        {
          COMBOITEMOPCAO comboItemOpcao = Options.Unit.ComboItemOpcao.Find(mensagem.CodigoOrigem);

          if (comboItemOpcao == null)
          {
            throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
          }

          codigoComboItem ??= comboItemOpcao.CODIGOCOMBOITEM;

          if (!hasCodigoProdutoDetalhe)
          {
            codigoProdutoDetalhe = comboItemOpcao.CODIGOPRODUTODETALHE;
          }
        }

        // The parent combo item must exist and have ULTIMOENVIOEM set; it is checked before the
        // detail, so its failure is reported first.
        if (codigoComboItem != null)
        {
          COMBOITEM comboItemPai = Options.Unit.ComboItem.Find(codigoComboItem.Value);

          if (comboItemPai == null)
          {
            throw new DBKeyNotFoundException(codigoComboItem.Value);
          }

          if (comboItemPai.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(comboItemPai.CODIGO, TabelasCatalogoOnline.ComboItem);
          }

          changeItem.Fields.Add("ItemGroupId", Guid.Parse(comboItemPai.CODIGOGUID));
        }

        if (codigoProdutoDetalhe != null)
        {
          PRODUTODETALHE produtoDetalheOpcao = Options.Unit.ProdutoDetalhe.Find(codigoProdutoDetalhe.Value);

          if (produtoDetalheOpcao == null)
          {
            throw new DBKeyNotFoundException(codigoProdutoDetalhe.Value);
          }

          // The option's detail must likewise have ULTIMOENVIOEM set before its Guid becomes
          // ItemId.
          if (produtoDetalheOpcao.ULTIMOENVIOEM == null)
          {
            throw new CatalogSyncException(produtoDetalheOpcao.CODIGO, TabelasCatalogoOnline.ProdutoDetalhe);
          }

          changeItem.Fields.Add("ItemId", Guid.Parse(produtoDetalheOpcao.CODIGOGUID));
        }

        return new(changeItem);
      }
      catch (ResponseException ex)
      {
        Logger?.WriteResponse(ex.Response);
        return ex.Response.ToSingleResponse<ChangeItem>();
      }
      catch (CatalogSyncException ex)
      {
        Logger?.WriteError(ex.Message);
        return new(ex);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new(ex);
      }
    }
    #endregion
  }
}
