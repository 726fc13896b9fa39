/*
 * Builds the size structure of an order item from a main flavor plus a list of selected extra
 * flavors, starting either from a clone of an existing structure or from an empty one. With no
 * extra flavors the principal item becomes a plain size and is returned with no children.
 * Otherwise the principal becomes a custom size named after the flavor count, and `CriarFilho`
 * adds one child for the main flavor and one for each selected flavor, all with the same share
 * fraction. The contents of any previous children are collected first and handed to every
 * `CriarFilho` call. Any exception is logged and returned inside the response instead of being
 * thrown.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService//Parte com o método CriarEstruturaTamanho
    {
        public SingleResponse<ItemEstruturaModel> CriarEstruturaTamanho(ItemEstruturaModel estruturaAtual, CriacaoEstruturaTamanhoParam param)
        {
            var responserorno = default(SingleResponse<ItemEstruturaModel>);
            // Filled from the old children before `Filhos` is replaced, so their contents stay
            // available to every `CriarFilho` call below.
            var guardaModFilhos = new List<ItemGrupoModel>();
            ItemEstruturaModel estrutura;

            try
            {
                if (estruturaAtual != null)
                {
                    // Works on the result of `Clone` rather than on `estruturaAtual` directly, so
                    // the caller's object is not the one being edited here.
                    estrutura = estruturaAtual.Clone();

                    foreach (var item in estrutura.Filhos)
                    {
                        guardaModFilhos.Add(item.Content);
                    }
                }
                else
                {
                    // A fresh structure gets a principal with an empty item and an empty
                    // complements list, so the assignments below have objects to write into.
                    estrutura = new ItemEstruturaModel()
                    {
                        Principal = new ItemGrupoModel()
                        {
                            Item = new ItemModel(),
                            Complementos = new SequenceList32<ItemModel>()
                        }
                    };
                }

                // Children are always rebuilt from scratch, and earlier children survive only
                // through `guardaModFilhos`.
                estrutura.Filhos = new SequenceList32< ItemGrupoModel>();

                // Total flavor count including the main flavor. For example, two selected flavors
                // give 3, and the share is 1/3 truncated to four decimals, which is 0.3333. A null
                // `SaboresSelecionados` throws here and ends up as an error response from the
                // catch.
                var tamanho = param.SaboresSelecionados.Count + 1;

                // Decimais de porcentagem
                var decimaisPorcentagem = CALVONO.Common.FormatacaoHelper.Truncar(1m / Convert.ToDecimal(tamanho), 4);

                // The main flavor's detail code identifies the principal item in both the plain
                // and the custom branch.
                estrutura.Principal.Item.CodigoProdutoDetalhe = param.SaborPrincipal.Codigo;

                if(estrutura.Principal.Complementos == null)
                {
                    estrutura.Principal.Complementos = new SequenceList32<ItemModel>();
                }

                estrutura.Principal.Item.OrigemEnum = param.Origem;

                // Verificando se é tamanho legada
                if (tamanho == 1)
                {
                    // With no extra flavors the item is a plain size. Its values are set to null,
                    // and `AtribuirPrecosItemInternal` treats a null `ValorUnitario` as needing a
                    // new price. The quantity is defaulted and no children are added.
                    estrutura.Principal.Item.TipoItem = PedidoItemTipos.Tamanho;

                    estrutura.Principal.Item.NomeProduto = param.SaborPrincipal.NomeExtendidoTamanho;

                    estrutura.Principal.Item.ValorTotal = null;
                    estrutura.Principal.Item.ValorUnitario = null;

                    if (estrutura.Principal.Item.Quantidade == 0)
                    { 
                        estrutura.Principal.Item.Quantidade = 1;
                    }

                    responserorno = new SingleResponse<ItemEstruturaModel>(estrutura);

                    return responserorno;
                }

                estrutura.Principal.Item.TipoItem = PedidoItemTipos.TamanhoPersonalizado;

                // A quantity of zero becomes 1, and any other quantity is kept.
                if (estrutura.Principal.Item.Quantidade == 0)
                {
                    estrutura.Principal.Item.Quantidade = 1;
                }

                // For example, name "X", size "G" and `tamanho` 3 give "X G - 3 Sabores".
                estrutura.Principal.Item.NomeProduto = string.Format("{0} {1} - {2} ", param.SaborPrincipal.NomeProdutoPersonalizado, param.SaborPrincipal.Tamanho, tamanho) + "Sabores";

                // The main flavor always becomes the first child.
                var filho = CriarFilho(guardaModFilhos, tamanho, decimaisPorcentagem, param.SaborPrincipal);
                filho.Item.CodigoColaborador = param.CodigoColaborador;
                filho.Item.OrigemEnum = param.Origem;
                // The removal list moves from the principal to the first child only when there
                // were no previous children. In every case it is then cleared on the principal.
                if (guardaModFilhos.Count == 0)
                {
                    filho.Item.ItensFichaRemocao = estrutura.Principal.Item.ItensFichaRemocao;
                }
                estrutura.Principal.Item.ItensFichaRemocao = null;
                estrutura.Filhos.Add(filho);

                // Each selected flavor is added as a child in list order after the main flavor's
                // child, all with the same fraction.
                foreach (var item in param.SaboresSelecionados)
                {
                    filho = CriarFilho(guardaModFilhos, tamanho, decimaisPorcentagem, item);
                    filho.Item.CodigoColaborador = param.CodigoColaborador;
                    filho.Item.OrigemEnum = param.Origem;
                    estrutura.Filhos.Add(filho);
                }

                responserorno = new SingleResponse<ItemEstruturaModel>(estrutura);
            }
            catch (Exception ex)
            {
                // `Logger` may be null, so logging is skipped in that case. The exception is still
                // carried in the returned response.
                Logger?.WriteException(ex);
               
                responserorno = new SingleResponse<ItemEstruturaModel>(ex);
            }

            return responserorno;
        }
    }
}
