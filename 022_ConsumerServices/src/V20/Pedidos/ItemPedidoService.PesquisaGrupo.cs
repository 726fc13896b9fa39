/*
 * Turns stored order-item rows into nested models. The models hold a main group, made of the item
 * and its "Certo" complements, plus one group for each "Opcional" child, and each of those groups
 * has its own complements. Every row is loaded and converted by a mapper callback carried in a
 * shared, mutable parameter object. That object also carries the parent quantity used to rescale
 * child quantities. Public methods wrap the build in response objects, and the copy variant
 * unlinks the structure and can clear its values and print data.
 */
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.Services.All;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using System;
using CALVONO.Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Misc.Sequences;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region Métodos, Funções e Rotinas

        /// <summary>
        /// Loads the row with its wizard option included, maps it through param.MapperCallback, and
        /// then may rescale the mapped quantity relative to param.QuantidadePai.
        /// </summary>
        private TItem CriarItemGrupoTInternal<TItem>(int codPedidoItem, CriacaoItemGrupoParam<TItem> param)
            where TItem : IItemQuantidade
        {
            var qtdNegativoColecao = 1;
            var filter = new EFFilterParam<ITENSPEDIDO>();

            filter.Filter = r => r.CODIGO == codPedidoItem;

            filter.SelectOptions.Includes.Add(r => r.ITEMPEDIDOWIZARDOPCAO);

            var item = Options.Unit.PedidoItem.FindFirst(filter);
            var itemModel = param.MapperCallback(item);

            // Rescaling happens only when the flag is set, a parent quantity is known, and the
            // item's quantity equals it. For example, parent 3 and item 3 gives 3/3 = 1. Parent
            // 0.5 and item 0.5 gives 1. Parent exactly 1 or parent 0 or below leaves the quantity
            // as it is, though it still passes through CalcularQuantidadeItem.
            if (param.QuantidadeFilhoDependePai && param.QuantidadePai != null && itemModel.Quantidade == param.QuantidadePai)
            {
                var novaQuantidade = itemModel.Quantidade;

                if (param.QuantidadePai > qtdNegativoColecao)
                {
                    novaQuantidade = itemModel.Quantidade / param.QuantidadePai.Value;
                }
                else if (param.QuantidadePai > 0 && param.QuantidadePai < qtdNegativoColecao)
                {
                    novaQuantidade = decimal.One;
                }

                itemModel.Quantidade = PedidoItemFuncoes.CalcularQuantidadeItem(novaQuantidade);
            }

            return itemModel;
        }

        /// <summary>
        /// Lists the "Certo" children of codItemPai and builds each one with the same param, so
        /// they are all compared against whatever QuantidadePai currently holds. Results keep the
        /// listing order.
        /// </summary>
        private SequenceList32<TItem> CriarComplementosTInternal<TItem>(int codItemPai, CriacaoItemGrupoParam<TItem> param)
            where TItem : IItemQuantidade
        {
            var filhos = new SequenceList32<TItem>();

            foreach (var complemento in Options.Unit.PedidoItem.ListarFilho(codItemPai, TiposItemFilho.Certo, param.SomenteFilhosAtivos))
            {
                var sequence = new Sequence32<TItem>(CriarItemGrupoTInternal(complemento.CODIGO, param));

                filhos.Add(sequence);
            }

            return filhos;
        }

        /// <summary>
        /// Mutates the caller's param: after this returns, QuantidadePai holds the last value
        /// assigned during the walk.
        /// </summary>
        private TEstrutura CriarEstruturaTInternal<TEstrutura, TGrupo, TItem>(int codPedidoItem, CriacaoItemGrupoParam<TItem> param)
            where TEstrutura : IItemEstrutura<TGrupo>, new()
            where TGrupo : IItemComplemento<TItem>, new()
            where TItem : IItemValor
        {
            var estrutura = new TEstrutura();
            var grupo = new TGrupo();
            var item = CriarItemGrupoTInternal(codPedidoItem, param);
            grupo.Item = item;
            // The main item's mapped quantity becomes the reference for its own complements.
            param.QuantidadePai = item.Quantidade;
            grupo.Complementos = CriarComplementosTInternal(codPedidoItem, param);
            estrutura.Principal = grupo;
            estrutura.Filhos = new SequenceList32<TGrupo>();

            // Only direct "Opcional" children of the main item are visited; grandchildren appear
            // only as complements of those children.
            foreach (var filho in Options.Unit.PedidoItem.ListarFilho(codPedidoItem, TiposItemFilho.Opcional, param.SomenteFilhosAtivos))
            {
                grupo = new TGrupo();
                param.QuantidadePai = estrutura.Principal.Item.Quantidade;
                item = CriarItemGrupoTInternal<TItem>(filho.CODIGO, param);
                grupo.Item = item;
                param.QuantidadePai = item.Quantidade;

                grupo.Complementos = CriarComplementosTInternal(filho.CODIGO, param);

                var sequence = new Sequence32<TGrupo>(grupo);

                estrutura.Filhos.Add(sequence);
            }

            return estrutura;
        }

        /// <summary>
        /// Splits detalhe on commas and drops empty entries, so "A,,B" yields "A" and "B". Each
        /// token is looked up as an observation code within the category. A match goes into Lista
        /// with its code and description. An unmatched token becomes free text, unless it starts
        /// with the removal key, in which case it is discarded.
        /// </summary>
        private ItemObservacaoModel EstruturarObservacaoInternal(int codCategoria, string detalhe)
        {
            var observacao = new ItemObservacaoModel();
            var detalhes = detalhe.Split([","], StringSplitOptions.RemoveEmptyEntries);
            var listaObservacoesLivres = new List<string>();
            var chaveInformandoRemocao = srvMensagem.RemoverItemFicha;

            foreach (var observacaoCodigo in detalhes)
            {
                var registroObservacao = Options.Unit.Observacao.Selecionar(observacaoCodigo, codCategoria);

                if (registroObservacao != null)
                {
                    var item = new ItemExibicaoInt32
                    {
                        Chave = registroObservacao.CODIGO,
                        Descricao = registroObservacao.DESCRICAO
                    };

                    observacao.Lista.Add(item);
                }
                else if (!observacaoCodigo.StartsWith(chaveInformandoRemocao))
                {
                    listaObservacoesLivres.Add(observacaoCodigo);
                }
            }

            // Livre is assigned only when at least one free-text token exists; otherwise it keeps
            // the value set by the model's constructor.
            if (listaObservacoesLivres.Count > 0)
                observacao.Livre = listaObservacoesLivres.Concatenar(",", true);

            return observacao;
        }

        /// <summary>
        /// Each ficha row of the item becomes one entry keyed by its product detail code, with an
        /// empty description.
        /// </summary>
        private List<ItemExibicaoInt32> SelecionarExclusaoFichaInternal(int codItem)
        {
            var properties = new List<ItemExibicaoInt32>();

            foreach (var remocao in Options.Unit.ItemPedidoFicha.ListarItem(codItem))
            {
                var itemExibicao = new ItemExibicaoInt32()
                {
                    Chave = remocao.CODIGOPRODUTODETALHE,

                    Descricao = string.Empty
                };

                properties.Add(itemExibicao);
            }

            return properties;
        }

        /// <summary>
        /// Requires CODIGOPRODUTODETALHE to have a value, because .Value on an empty nullable
        /// throws InvalidOperationException. The category found from it limits which observation
        /// codes are recognised.
        /// </summary>
        private ItemModel CriarItemModelInternal(ITENSPEDIDO item)
        {
            var itemModel = item.MapItemModel();
            var codCategoria = Options.Unit.ProdutoDetalhe.SelecionarCategoria(item.CODIGOPRODUTODETALHE!.Value);

            itemModel.Observacao = EstruturarObservacaoInternal(codCategoria, item.DETALHES);
            itemModel.ItensFichaRemocao = SelecionarExclusaoFichaInternal(item.CODIGO);

            return itemModel;
        }

        /// <summary>
        /// The copy works on the result of Clone and clears the parent link and the campaign
        /// contact, so it is no longer attached to the source item's parent or contact.
        /// </summary>
        private ItemEstruturaModel PrepararCopiaEstruturaInternal(ItemEstruturaModel estrutura)
        {
            var estruturaCopia = estrutura.Clone();

            estruturaCopia.CodigoItemPai = null;
            estruturaCopia.CodigoCampanhaContato = null;

            return estruturaCopia;
        }

        /// <summary>
        /// Calls LimparValores(false) on the main item, its complements, every child item and their
        /// complements. Only the main item also has its promotion removed.
        /// </summary>
        private ItemEstruturaModel LimparValores(ItemEstruturaModel estrutura)
        {
            var estruturaCopia = estrutura.Clone();

            estruturaCopia.Principal.Item.LimparValores(false);
            estruturaCopia.Principal.Item.RemoverPromocao(true);

            foreach (var complemento in estruturaCopia.Principal.Complementos)
            {
                complemento.Content.LimparValores(false);
            }

            foreach (var grupo in estruturaCopia.Filhos)
            {
                grupo.Content.Item.LimparValores(false);

                foreach (var complemento in grupo.Content.Complementos)
                {
                    complemento.Content.LimparValores(false);
                }
            }

            return estruturaCopia;
        }

        /// <summary>
        /// Applies LimparImpressao to every item in the structure, visiting them in the same order
        /// as LimparValores.
        /// </summary>
        public ItemEstruturaModel LimparImpressao(ItemEstruturaModel estrutura)
        {
            var estruturaCopia = estrutura.Clone();

            estruturaCopia.Principal.Item.LimparImpressao();

            foreach (var complemento in estruturaCopia.Principal.Complementos)
            {
                complemento.Content.LimparImpressao();
            }

            foreach (var grupo in estruturaCopia.Filhos)
            {
                grupo.Content.Item.LimparImpressao();

                foreach (var complemento in grupo.Content.Complementos)
                {
                    complemento.Content.LimparImpressao();
                }
            }

            return estruturaCopia;
        }

        /// <summary>
        /// After the generic build, the row is read again with Find, because the parent code is not
        /// part of the grouped structure.
        /// </summary>
        private ItemEstruturaModel CriarItemEstruturaModelInternal(int codPedidoItem, bool qtdFilhoDependePai, bool somenteFilhosAtivos)
        {
            var param = new CriacaoItemGrupoParam<ItemModel>()
            {
                QuantidadeFilhoDependePai = qtdFilhoDependePai,

                MapperCallback = CriarItemModelInternal,

                SomenteFilhosAtivos = somenteFilhosAtivos

            };

            var estrutura = CriarEstruturaTInternal<ItemEstruturaModel, ItemGrupoModel, ItemModel>(codPedidoItem, param);

            var entidade = Options.Unit.PedidoItem.Find(codPedidoItem);

            estrutura.CodigoItemPai = entidade.CODIGOPAI;

            return estrutura;
        }

        public SingleResponse<ItemEstruturaModel> SelecionarItemEstruturaModel(int codPedidoItem)
        {
            try
            {
                // Uses true for both flags, so child quantities are rescaled against their parent
                // and only active children are included.
                var resultado = CriarItemEstruturaModelInternal(codPedidoItem, true, true);

                return new SingleResponse<ItemEstruturaModel>(resultado);
            }
            catch (ResponseException exception)
            {
                // A ResponseException already carries a response, so that response is logged and
                // converted. Any other exception is logged and wrapped in a new response.
                Logger?.WriteResponse(exception.Response);

                return exception.Response.ToSingleResponse<ItemEstruturaModel>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<ItemEstruturaModel>(exception);
            }
        }

        public ListResponse<ItemEstruturaModel> ListarItemEstruturaModel(int codPedido, SelecaoEstruturaParam param)
        {
            try
            {
                // The filter is built from ApenasAtivos plus the service-item option; the listed
                // rows and CriarItemModelInternal are then handed to CriarEstruturaVisaoInternal.
                var filtro = new FiltroItem(param.ApenasAtivos, false, false);
                filtro.IgnorarItensServico = param.IgnorarItensServico;
                var listaItens = Options.Unit.PedidoItem.ListarPorPedido(codPedido, filtro);

                var resultado = CriarEstruturaVisaoInternal<ItemEstruturaModel, ItemGrupoModel, ItemModel>(listaItens, CriarItemModelInternal);

                return new ListResponse<ItemEstruturaModel>(resultado);
            }
            catch (ResponseException exception)
            {
                Logger?.WriteResponse(exception.Response);

                return exception.Response.ToListResponse<ItemEstruturaModel>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new ListResponse<ItemEstruturaModel>(exception);
            }
        }

        public SingleResponse<ItemEstruturaModel> CopiarItemEstruturaModel(int codPedidoItem, bool manterValores)
        {
            try
            {
                var estrutura = CriarItemEstruturaModelInternal(codPedidoItem, true, true);
                // The unlinked copy is returned even when manterValores is true; only value and
                // print clearing depend on that flag.
                var estruturaFormatada = PrepararCopiaEstruturaInternal(estrutura);

                if(!manterValores)
                {
                    // Values are cleared first and print data second, each pass working on a fresh
                    // clone of the previous result.
                    estruturaFormatada = LimparValores(estruturaFormatada);

                    estruturaFormatada = LimparImpressao(estruturaFormatada);
                }

                return new SingleResponse<ItemEstruturaModel>(estruturaFormatada);
            }
            catch (ResponseException exception)
            {
                Logger?.WriteResponse(exception.Response);

                return exception.Response.ToSingleResponse<ItemEstruturaModel>();
            }
            catch (Exception exception)
            {
                Logger?.WriteException(exception);

                return new SingleResponse<ItemEstruturaModel>(exception);
            }
        }

        #endregion

    }
}
