/*
 * Prices and totals order item structures using `srvCalculoPreco` and the generic calculation and
 * sum helpers. `AtribuirPrecoEstrutura` prices the principal (only for `DetalheProduto` or
 * `Tamanho` types), its complements, each child and each child's complements.
 * `AtribuirMaiorPrecoTamanho` can give every pizza child of a custom size the highest pizza price.
 * `CalcularValorEstrutura` prepares the principal and then runs calculation followed by summing.
 * Failed price lookups are raised through `ThrowWhenFalse`, and the public methods catch
 * `ResponseException` and any other exception, log them and return them as error responses.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.Services.All;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Produtos.CalculoPrecoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService//Parte com Valores
    {
        /// <summary>
        /// Binds the generic sum helper to this service's model types. `CalcularValorEstrutura`
        /// runs it after the calculation step.
        /// </summary>
        private ItemEstruturaModel SomarEstruturaInternal(ItemEstruturaModel estrutura)
        {
            return SomarEstruturaGenericaInternal<ItemEstruturaModel, ItemGrupoModel, ItemModel>(estrutura);
        }

        /// <summary>
        /// Returns a new list with every complement priced against the parent item's product
        /// detail, and a null `Complementos` yields an empty list. Each entry object is reused: its
        /// `Content` is replaced with a priced clone and that same entry is added to the new list.
        /// </summary>
        private SequenceList32<ItemModel> AtribuirPrecoComplementosInternal(ItemGrupoModel novoitem, ValorEstruturaParam param)
        {
            SequenceList32<ItemModel> itens = new SequenceList32<ItemModel>();
            if(novoitem.Complementos == null)
            {
                return itens;
            }

            foreach (var item in novoitem.Complementos)
            {
                var resp = srvCalculoPreco.SelecionarPreco(item.Content, novoitem.Item.CodigoProdutoDetalhe);
                resp.ThrowWhenFalse();
                var precos = resp.Model;

                var valor = item.Content.Clone();
                valor.PrecoCusto = precos.PrecoCusto;

                // The price is replaced when none exists or when `ManterValorAtual` is false.
                // Complements take the promotional price whenever one exists, whatever
                // `IgnorarPromocao` says.
                if(valor.ValorUnitario == null || !param.ManterValorAtual)
                { 
                    valor.ValorUnitario = precos.PrecoVendaPromocional ?? precos.PrecoVenda;
                }

                item.Content = valor;
                itens.Add(item);
            }

            return itens;
        }

        /// <summary>
        /// Prices a clone of the item. The cost is always refreshed, and the selling price only
        /// under the rule below. `codProdutoDetalhePai` is null for a principal and the principal's
        /// detail code for a child.
        /// </summary>
        private ItemModel AtribuirPrecosItemInternal(ItemModel item, int? codProdutoDetalhePai, ValorEstruturaParam param)
        {
            var validaValor = false;
            var resposta = srvCalculoPreco.SelecionarPreco(item, codProdutoDetalhePai);
            resposta.ThrowWhenFalse();
            
            var precos = resposta.Model;
            var mod = item.Clone();

            mod.PrecoCusto = precos.PrecoCusto;

            // A missing price is always filled. With `ValorUnitario` 10, `ManterValorAtual` true
            // keeps 10, while false replaces it with the looked-up price.
            if (mod.ValorUnitario == null)
            {
                validaValor = true;
            } 
            else if (!param.ManterValorAtual)
            {
                validaValor = true;
            }

            if (validaValor == true)
            { 
                mod.ValorUnitario = precos.PrecoVenda;
                // Unless promotions are ignored, a promotional price overrides the regular one,
                // and a returned promotion code is applied to the item through `AplicarPromocao`.
                if (!param.IgnorarPromocao)
                {
                    if(precos.PrecoVendaPromocional != null)
                    {
                        mod.ValorUnitario = precos.PrecoVendaPromocional;
                    }

                    if(precos.CodigoPromocao != null)
                    {
                        mod.AplicarPromocao(precos.CodigoPromocao.Value);
                    }
                }
            }

            return mod;
        }

        /// <summary>
        /// Works on a clone. The highest price among `Pizza` children is found, looked up against
        /// the principal's detail and using the promotional price when present, then written to
        /// every `Pizza` child. For example, prices 30 and 35 give both children 35. Other children
        /// keep their values.
        /// </summary>
        private ItemEstruturaModel AtribuirMaiorPrecoTamanhoInternal(ItemEstruturaModel estrutura)
        {

            ItemEstruturaModel mod = estrutura.Clone();


            // Starts at zero, so a price is only taken when it is above zero.
            decimal precoMaior = 0.00M;

            foreach (var item in mod.Filhos.Where(f => f.Content.Item.TipoItem == PedidoItemTipos.Pizza))
            {
                var resposta = srvCalculoPreco.SelecionarPreco(item.Content.Item, mod.Principal.Item.CodigoProdutoDetalhe);
                resposta.ThrowWhenFalse();
                
                var precos = resposta.Model;
                decimal valorProduto = Helper.ToDecimal(precos.PrecoVendaPromocional ?? precos.PrecoVenda);

                if (valorProduto > precoMaior)
                {
                    precoMaior = valorProduto;
                }
            }

            foreach (var item in mod.Filhos)
            {
                if (item.Content.Item.TipoItem == PedidoItemTipos.Pizza)
                {
                    item.Content.Item.ValorUnitario = precoMaior;
                }
            }


            return mod;
        }

        private ItemEstruturaModel AtribuirPrecoEstruturaInternal(ItemEstruturaModel elemento, ValorEstruturaParam param)
        {
            var estrutura = elemento.Clone();
            var tempGrupoMod = new ItemGrupoModel();

            // Only `DetalheProduto` and `Tamanho` principals are priced here, and other types keep
            // their principal item as it is. An item without a promotion code is fully repriced
            // into a new group. An item with a code keeps its values and only fills a zero cost.
            if (estrutura.Principal.Item.TipoItem == PedidoItemTipos.DetalheProduto || estrutura.Principal.Item.TipoItem == PedidoItemTipos.Tamanho)
            {
                if (estrutura.Principal.Item.CodigoPromocao == null)
                {
                    tempGrupoMod = new ItemGrupoModel();

                    tempGrupoMod.Item = AtribuirPrecosItemInternal(estrutura.Principal.Item, null, param);
                    tempGrupoMod.Complementos = estrutura.Principal.Complementos.Clone();

                    estrutura.Principal = tempGrupoMod;
                }
                else if (estrutura.Principal.Item.PrecoCusto == 0)
                {
                    var precoCusto = srvCalculoPreco.SelecionarPrecoCusto(estrutura.Principal.Item.CodigoProdutoDetalhe);
                    precoCusto.ThrowWhenFalse();
                    estrutura.Principal.Item.PrecoCusto = precoCusto.Model.GetValueOrDefault();
                }
            }

            // The principal's complements are repriced for every principal type.
            estrutura.Principal.Complementos = AtribuirPrecoComplementosInternal(estrutura.Principal, param);

            // A null `Filhos` becomes an empty list, so the loop runs zero times and the returned
            // structure always has a list.
            if (estrutura.Filhos == null)
            {
                estrutura.Filhos = new SequenceList32<ItemGrupoModel>();
            }

            for (int i = 0; i < estrutura.Filhos.Count; i++)
            {
                var model = estrutura.Filhos[i];

                // A child without a promotion code is repriced into a new group, with the
                // principal's detail code as its parent. A child with a code keeps its group and
                // only gets a zero cost filled.
                if (model.Content.Item.CodigoPromocao == null)
                {
                    tempGrupoMod = new ItemGrupoModel();

                    tempGrupoMod.Item = AtribuirPrecosItemInternal(model.Content.Item, estrutura.Principal.Item.CodigoProdutoDetalhe, param);
                }
                else 
                { 
                    if (model.Content.Item.PrecoCusto == 0)
                    {
                        var precoCusto = srvCalculoPreco.SelecionarPrecoCusto(model.Content.Item.CodigoProdutoDetalhe);
                        precoCusto.ThrowWhenFalse();
                        model.Content.Item.PrecoCusto = precoCusto.Model.GetValueOrDefault();
                    }

                    tempGrupoMod = model.Content;
                }

                // In both branches the complements are priced from the child's original content
                // before the group is written back at the same index.
                tempGrupoMod.Complementos = AtribuirPrecoComplementosInternal(model.Content, param);
                estrutura.Filhos[i].Content = tempGrupoMod;
                
            }

            return estrutura;
        }
        /// <summary>
        /// Este método é responsável por atribuir o preço ao seus itens pai e seus complementos.
        /// </summary>
        /// <param name="estrutura">Estrutura contendo itens pai e seus complementos</param>
        /// <param name="param">Parâmetros</param>
        public SingleResponse<ItemEstruturaModel> AtribuirPrecoEstrutura(ItemEstruturaModel estrutura, ValorEstruturaParam param)
        {
            try
            {
                // `ResponseException` is caught before the general handler so its own response is
                // returned instead of a wrapped exception.
                var estruturaRetorno = AtribuirPrecoEstruturaInternal(estrutura, param);

                return new SingleResponse<ItemEstruturaModel>(estruturaRetorno);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                return ex.Response.ToSingleResponse<ItemEstruturaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<ItemEstruturaModel>(ex);
            }
        }
        /// <summary>
        /// Este método é indicado para quando for switchStep é utilizado para obtermos o último preço atualizado que a estrutura principal possui, analisando destar forma o mais caro.
        /// </summary>
        /// <param name="estrutura">Estrutura contendo itens pai e seus complementos</param>
        public SingleResponse<ItemEstruturaModel> AtribuirMaiorPrecoTamanho(ItemEstruturaModel estrutura)
        {
            SingleResponse<ItemEstruturaModel> responserorno;

            ItemEstruturaModel tempMod = null;

            try
            {
                // Applies only to custom sizes and only when the order configuration enables
                // `CobraPizzaMaiorValor`. Otherwise the same input instance is returned unchanged.
                if (estrutura.Principal.Item.TipoItem == PedidoItemTipos.TamanhoPersonalizado && ConfiguracaoFlyweight.GetPedidoConfig(false).CobraPizzaMaiorValor)
                {
                    tempMod = AtribuirMaiorPrecoTamanhoInternal(estrutura);
                }

                if (tempMod == null)
                {
                    tempMod = estrutura;
                }

                responserorno = new SingleResponse<ItemEstruturaModel>(tempMod);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                responserorno = ex.Response.ToSingleResponse<ItemEstruturaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                responserorno = new SingleResponse<ItemEstruturaModel>(ex);
            }

            return responserorno;
        }

        /// <summary>
        ///	Este método é indicado quando é necessário efetuar o cálculo da estrutura. Será calculado o valor total da estrutura baseado no cálculo do filho e complementos com o seu valor total somado.
        /// </summary>
        /// <param name="estrutura">Estrutura contendo itens pai e seus complementos</param>
        public SingleResponse<ItemEstruturaModel> CalcularValorEstrutura(ItemEstruturaModel estrutura)
        {
            SingleResponse<ItemEstruturaModel> responserorno;
            // Passed to the generic calculation. It stays true except for a `DetalheProduto` whose
            // product detail reports `PorKgOuLt`.
            bool semQuantidade = true;

            try
            {
                var mod = estrutura.Clone();

                // For combos and custom sizes the principal's own cost is set to 0 and its unit
                // value cleared before calculating, and a zero quantity becomes 1.
                if (PedidoItemFuncoes.VerificarComboOuTamanhoPersonalizado(mod.Principal.Item.TipoItem))
                {
                    if (mod.Principal.Item.Quantidade == 0)
                    {
                        mod.Principal.Item.Quantidade = 1;
                    }
                    mod.Principal.Item.PrecoCusto = 0;
                    mod.Principal.Item.ValorUnitario = null;
                }
                else if(mod.Principal.Item.TipoItem == PedidoItemTipos.DetalheProduto)
                {
                    if(Options.Unit.Produto.SelecionarPorDetalhe(mod.Principal.Item.CodigoProdutoDetalhe).PorKgOuLt)
                        {
                        semQuantidade = false;
                        }
                    }

                // Calculation runs before summing, so the sum works on the values it produced.
                mod = CalcularEstruturaGenericaInternal<ItemEstruturaModel, ItemGrupoModel, ItemModel>(mod, semQuantidade);
                mod = SomarEstruturaInternal(mod);

                responserorno = new SingleResponse<ItemEstruturaModel>(mod);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);

                responserorno = ex.Response.ToSingleResponse<ItemEstruturaModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                responserorno = new SingleResponse<ItemEstruturaModel>(ex);
            }

            return responserorno;
        }

        /// <summary>
        /// Returns the codes listed by the `PedidoItem` unit for the given order, or an error
        /// response if the lookup fails.
        /// </summary>
        public ListResponse<int> SelecionarItensPrincipaisTotalNulo(int codPedido)
        {
            try
            {
                var busca = Options.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedidoTotalNulo(codPedido);

                return new ListResponse<int>(busca);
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
        }
    }
}
