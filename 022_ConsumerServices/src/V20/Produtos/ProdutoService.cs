/*
 * Builds catalog sync payloads for combo items and combo options from queued change messages. Each
 * method reads the changed columns from the message JSON, fills missing parent codes from the
 * stored row named by mensagem.CodigoOrigem, and then resolves the parents' GUIDs. A parent that
 * has not been sent (ULTIMOENVIOEM unset) stops the build with a CatalogSyncException, so a combo
 * item needs its variant sent first and an option needs both its combo item and its variant.
 */
using System;
using System.Collections.Generic;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoService : ServiceUnit, ServiceAbstractions.Services.Produtos.IProdutoService
    {


        #region Combo Sync

        /// <summary>
        /// Builds the group payload for a combo item, typed as TipoGrupoCardapio.Combo. NOME fills
        /// both name and description, and a null OBRIGATORIO counts as false. The variant comes
        /// from CODIGOPRODUTODETALHE in the message or from the stored combo item, and its GUID
        /// becomes ItemGuid once the variant is known to have been sent.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo> ObterItemGroupSyncPorComboItem(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo> response;
            int? codProdutoDetalhe = null;

            try
            {
                var detalhe = JsonConvert.DeserializeObject<Dictionary<String, Object>>(mensagem.DadosAlteracao);
                var content = new ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo()
                {
                    Tipo = ServiceAbstractions.Services.Produtos.ProdutoModels.TipoGrupoCardapio.Combo,
                    Guid = Guid.Parse(mensagem.Guid),
                    ExternalId = mensagem.CodigoOrigem//usa no insert do groupitem
                };

                object val;

                if (detalhe.TryGetValue("NOME", out val))
                {
                    content.Nome = val?.ToString();
                    content.Descricao = content.Nome;
                }

                // Obrigatorio changes only when the key is present; otherwise it keeps the value
                // it was constructed with.
                if (detalhe.TryGetValue("OBRIGATORIO", out val))
                    content.Obrigatorio = (val != null) ? val.ToBoolean() : false;

                if (detalhe.TryGetValue("CODIGOPRODUTODETALHE", out val))
                    codProdutoDetalhe = val.ToInt32OrNull();

                // The stored combo item is read only when the message lacks the variant code or it
                // could not be converted; a missing combo item throws DBKeyNotFoundException.
                if (!codProdutoDetalhe.HasValue)
                {
                    var combo = Options.Unit.ComboItem.Find(mensagem.CodigoOrigem);

                    if (combo == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(mensagem.CodigoOrigem);

                    if (!codProdutoDetalhe.HasValue)
                        codProdutoDetalhe = combo.CODIGOPRODUTODETALHE;
                }

                var produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe.Value);

                if (produtoDetalhe == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codProdutoDetalhe.Value);

                // An unsent variant throws CatalogSyncException, which the catch below logs by
                // message only and returns inside the response.
                if (!produtoDetalhe.ULTIMOENVIOEM.HasValue)
                    throw new CALVONO.Common.CatalogSyncException(produtoDetalhe.CODIGO, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoDetalhe);

                content.ItemGuid = Guid.Parse(produtoDetalhe.CODIGOGUID);
                                
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo>(content);
            }
            catch (Consumer.CommonObjects.Responses.ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                response = exc.Response.ToSingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo>();
            }
            catch (CALVONO.Common.CatalogSyncException exc)
            {
                Logger?.WriteError(exc.Message);
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo>(exc);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemGroupSyncInfo>(exc);
            }

            return response;
        }

        /// <summary>
        /// Builds the payload linking a combo option to its group and item. Quantity and the
        /// PRECONOCOMBO price come only from the message; the combo item and variant codes come
        /// from the message or from the stored option, and each parent must have been sent before
        /// its GUID is used as ItemGroupGuid or ItemGuid.
        /// </summary>
        public Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo> ObterItemOptionGroupSyncComboOpcao(ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo> response;
            int? codComboItem = null, codProdutoDetalhe = null;

            try
            {
                var detalhe = JsonConvert.DeserializeObject<Dictionary<String, Object>>(mensagem.DadosAlteracao);
                var content = new ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo()
                {
                    Guid = Guid.Parse(mensagem.Guid),
                    ExternalId = mensagem.CodigoOrigem
                };

                object val;

                if (detalhe.TryGetValue("QUANTIDADE", out val))
                    content.Quantidade = (val != null) ? val.ToDecimalOrNull() : (decimal?)null;

                if (detalhe.TryGetValue("PRECONOCOMBO", out val))
                    content.Preco = (val != null) ? val.ToDecimalOrNull() : (decimal?)null;

                if (detalhe.TryGetValue("CODIGOCOMBOITEM", out val))
                    codComboItem = val.ToInt32OrNull();

                if (detalhe.TryGetValue("CODIGOPRODUTODETALHE", out val))
                    codProdutoDetalhe = val.ToInt32OrNull();

                // The stored option is read once when either code is missing, and only the missing
                // one is taken from it.
                if (!codComboItem.HasValue || !codProdutoDetalhe.HasValue)
                {
                    var comboOpcao = Options.Unit.ComboItemOpcao.Find(mensagem.CodigoOrigem);

                    if (comboOpcao == null)
                        throw new Consumer.Common.Db.DBKeyNotFoundException(mensagem.CodigoOrigem);

                    if (!codComboItem.HasValue)
                        codComboItem = comboOpcao.CODIGOCOMBOITEM;

                    if (!codProdutoDetalhe.HasValue)
                        codProdutoDetalhe = comboOpcao.CODIGOPRODUTODETALHE;
                }

                var comboItem = Options.Unit.ComboItem.Find(codComboItem.Value);

                if (comboItem == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codComboItem.Value);

                // The combo item is checked before the variant, so when both are unsent the
                // exception names the combo item.
                if (!comboItem.ULTIMOENVIOEM.HasValue)
                    throw new CALVONO.Common.CatalogSyncException(comboItem.CODIGO, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ComboItem);

                content.ItemGroupGuid = Guid.Parse(comboItem.CODIGOGUID);

                var produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe.Value);

                if (produtoDetalhe == null)
                    throw new Consumer.Common.Db.DBKeyNotFoundException(codProdutoDetalhe.Value);

                if (!produtoDetalhe.ULTIMOENVIOEM.HasValue)
                    throw new CALVONO.Common.CatalogSyncException(produtoDetalhe.CODIGO, ServiceAbstractions.Services.Geral.FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoDetalhe);

                content.ItemGuid = Guid.Parse(produtoDetalhe.CODIGOGUID);

                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo>(content);
            }
            catch (Consumer.CommonObjects.Responses.ResponseException exc)
            {
                Logger?.WriteResponse(exc.Response);
                response = exc.Response.ToSingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo>();
            }
            catch (CALVONO.Common.CatalogSyncException exc)
            {
                Logger?.WriteError(exc.Message);
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo>(exc);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                response = new Consumer.CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Produtos.ProdutoModels.ItemOptionGroupSyncInfo>(exc);
            }

            return response;
        }

        #endregion
    }
}
