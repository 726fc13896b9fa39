using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Common.Misc.Sequences;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Core.Json;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Services.V20.Produtos;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Consumer.Services.V20.Pedidos;

/// <summary>
/// Serviço de itens do pedido - cálculos auxiliares
/// </summary>
public partial class ItemPedidoService
{
    /// <summary>
    /// Calcula de forma genérica um item (principal, filho ou complemento).
    /// </summary>
    /// <typeparam name="TGrupo">Tipo do grupo que implementa IItemComplemento.</typeparam>
    /// <typeparam name="TItem">Tipo do item que implementa IItemValor.</typeparam>
    /// <param name="grupo">Grupo do item.</param>
    /// <param name="usarQtdPai">Indica se deve usar quantidade de pai na multiplicação de complementos.</param>
    /// <param name="qtdExternaPai">Quantidade externa do pai, quando usar esta opção.</param>
    /// <returns>Grupo calculado, atribuindo propriedades de valor (item, complemento, filho e total).</returns>
    private TGrupo CalcularItemGenericoInternal<TGrupo, TItem>(TGrupo grupo, bool usarQtdPai, decimal? qtdExternaPai) where TGrupo : IItemComplemento<TItem> where TItem : IItemValor
    {
        // Works on a clone so the caller's group is never mutated; every value below is written to
        // the copy that is returned.
        var grupoClonado = grupo.Clone();

        decimal? qtdPaiParam = null;
        // An external parent quantity counts only when usarQtdPai is set and it is positive; null,
        // zero or negative leave QuantidadePai null.
        if (usarQtdPai && qtdExternaPai != null && qtdExternaPai > 0)
        {
            qtdPaiParam = qtdExternaPai;
        }

        var param = new CalculoValorItemParam
        {
            QuantidadePai = qtdPaiParam,
            AtribuirMinimo = false
        };

        var valorItem = CalcularValorItemInternal(grupoClonado.Item, param);
        grupoClonado.Item.ValorItem = valorItem;

        // se houver complementos para calcular
        if (grupoClonado.Complementos != null)
        {
            // caso exija quantidade do pai na conta dos complementos...
            decimal? qtdPaiInternal = null;
            // Add-ons are multiplied by the accumulated parent quantity, e.g. external 2 and item
            // quantity 3 give 6; with no external value the factor starts at 1.
            if (usarQtdPai && grupoClonado.Item.Quantidade > decimal.Zero)
            {
                qtdPaiInternal = (qtdPaiParam ?? decimal.One) * grupoClonado.Item.Quantidade;
            }

            foreach (var complemento in grupoClonado.Complementos)
            {
                param = new CalculoValorItemParam
                {
                    QuantidadePai = qtdPaiInternal,
                    AtribuirMinimo = false
                };

                valorItem = CalcularValorItemInternal(complemento.Content, param);
                complemento.Content.ValorItem = valorItem;
                // An add-on has no add-ons or children of its own, so its total is just its item
                // value.
                complemento.Content.ValorComplemento = decimal.Zero;
                complemento.Content.ValorFilho = decimal.Zero;

                complemento.Content.ValorTotal = valorItem;
            }
        }

        //irá sobreescrever o valor total do item principal
        grupoClonado.Item.ValorComplemento = null;
        // These totals are left null here and filled only by SomarEstruturaGenericaInternal, which
        // must run after this method.
        grupoClonado.Item.ValorFilho = null;
        grupoClonado.Item.ValorTotal = null;

        // Promotion and combo lines carry zero price, cost and value; the amount is already
        // counted in the main item, and charging it again would bill it twice.
        if (grupoClonado.Item.TipoItem == PedidoItemTipos.Promocao || //Atribui R$0,00 as promocoes, pois o valor esta incluso no item principal
            grupoClonado.Item.TipoItem == PedidoItemTipos.Combo) //Atribui R$0,00 aos combos, pois o valor esta incluso no item principal
        {
            grupoClonado.Item.PrecoCusto = decimal.Zero;
            grupoClonado.Item.ValorUnitario = decimal.Zero;
            grupoClonado.Item.ValorItem = decimal.Zero;
            grupoClonado.Item.ValorComplemento = null;
            grupoClonado.Item.ValorFilho = null;
            grupoClonado.Item.ValorTotal = null;
        }

        return grupoClonado;
    }

    /// <summary>
    /// Calcula de forma genérica a estrutura completa de um item (principal + filhos).
    /// </summary>
    /// <typeparam name="TEstrutura">Tipo da estrutura que implementa IItemEstrutura.</typeparam>
    /// <typeparam name="TGrupo">Tipo do grupo que implementa IItemComplemento.</typeparam>
    /// <typeparam name="TItem">Tipo do item que implementa IItemValor.</typeparam>
    /// <param name="estrutura">Estrutura de item origem.</param>
    /// <param name="usarQtdPai">Indica se deve usar quantidade de pai nos complementos.</param>
    /// <param name="qtdPaiExterna">Quantidade externa de pai, quando informada.</param>
    /// <returns>Estrutura calculada.</returns>
    private TEstrutura CalcularEstruturaGenericaInternal<TEstrutura, TGrupo, TItem>(TEstrutura estrutura, bool usarQtdPai = true, decimal? qtdPaiExterna = null) where TEstrutura : IItemEstrutura<TGrupo> where TGrupo : IItemComplemento<TItem> where TItem : IItemValor
    {
        // Parent quantity floor: an external value of 1 or less (e.g. 0.5) is raised to 1, so
        // children are never scaled down.
        var qtdPai = 1;
        decimal? qtdPaiInterna = null;

        if (usarQtdPai)
        {
            qtdPaiInterna = qtdPaiExterna;
            // A null external quantity fails this comparison and stays null, so the main item is
            // calculated without a parent quantity.
            if (qtdPaiInterna <= qtdPai)
            {
                qtdPaiInterna = qtdPai;
            }
        }

        var estrutClone = estrutura.Clone();
        // The main item is calculated first because its quantity becomes the children's parent
        // quantity when none was given.
        var grupoPrincipal = CalcularItemGenericoInternal<TGrupo, TItem>(estrutClone.Principal, usarQtdPai, qtdPaiInterna);
        estrutClone.Principal = grupoPrincipal;

        if (usarQtdPai)
        {
            // Children inherit the main item's quantity only when no external quantity was given,
            // e.g. a main item with quantity 2 makes each child's add-ons count twice.
            qtdPaiInterna = qtdPaiInterna ?? (decimal.One * estrutClone.Principal.Item.Quantidade);
        }

        if (estrutClone.Filhos != null)
        {
            for (var i = 0; i < estrutClone.Filhos.Count; i++)
            {
                var filho = estrutClone.Filhos[i];

                var grupoFilho = CalcularItemGenericoInternal<TGrupo, TItem>(filho.Content, usarQtdPai, qtdPaiInterna);

                filho.Content = grupoFilho;
            }
        }

        return estrutClone;
    }

    /// <summary>
    /// Soma de forma genérica os valores da estrutura (complementos, filhos e total).
    /// </summary>
    /// <typeparam name="TEstrutura">Tipo da estrutura que implementa IItemEstrutura.</typeparam>
    /// <typeparam name="TGrupo">Tipo do grupo que implementa IItemComplemento.</typeparam>
    /// <typeparam name="TItem">Tipo do item que implementa IItemValor.</typeparam>
    /// <param name="estrutura">Estrutura de item origem.</param>
    /// <returns>Estrutura com valores somados.</returns>
    private TEstrutura SomarEstruturaGenericaInternal<TEstrutura, TGrupo, TItem>(TEstrutura estrutura) where TEstrutura : IItemEstrutura<TGrupo> where TGrupo : IItemComplemento<TItem> where TItem : IItemValor
    {
        // Children are summed before the main item because the main item's ValorFilho is the sum
        // of the children's totals.
        var estrutClone = estrutura.Clone();

        // calcula valor complemento/filhos/total para cada item filho
        foreach (var filho in estrutClone.Filhos ?? Enumerable.Empty<Sequence32<TGrupo>>())
        {
            filho.Content.Item.ValorComplemento = null;
            if (filho.Content.Complementos != null)
            {
                // Sum over nullable decimals skips nulls and returns 0 for an empty list, so the
                // null check below is only a guard.
                filho.Content.Item.ValorComplemento = filho.Content.Complementos
                    .Sum(c => c.Content.ValorTotal);
                if (filho.Content.Item.ValorComplemento == null)
                    filho.Content.Item.ValorComplemento = 0;
            }
            // A child never has children of its own, so its ValorFilho is always zero.
            filho.Content.Item.ValorFilho = 0;
            // Total = item + add-ons + children, with missing parts taken as zero; e.g. 10.00 +
            // 2.50 + 0 = 12.50.
            filho.Content.Item.ValorTotal = filho.Content.Item.ValorItem.GetValueOrDefault() +
                                            filho.Content.Item.ValorComplemento.GetValueOrDefault() +
                                            filho.Content.Item.ValorFilho.GetValueOrDefault();
            if (filho.Content.Item.ValorTotal == null)
                filho.Content.Item.ValorTotal = 0;
        };

        // calcula valor complemento/filhos/total para o item principal

        estrutClone.Principal.Item.ValorComplemento = 0;
        if (estrutClone.Principal.Complementos != null)
        {
            estrutClone.Principal.Item.ValorComplemento = estrutClone.Principal.Complementos
                .Sum(c => c.Content.ValorTotal);
            if (estrutClone.Principal.Item.ValorComplemento == null)
                estrutClone.Principal.Item.ValorComplemento = 0;
        }
        estrutClone.Principal.Item.ValorFilho = 0;
        if (estrutClone.Filhos != null)
        {
            // A child whose ValorTotal was null adds nothing to the parent's ValorFilho.
            estrutClone.Principal.Item.ValorFilho = estrutClone.Filhos
                .Sum(filho => filho.Content.Item.ValorTotal);
            if (estrutClone.Principal.Item.ValorFilho == null)
                estrutClone.Principal.Item.ValorFilho = 0;
        }
        estrutClone.Principal.Item.ValorTotal = estrutClone.Principal.Item.ValorItem.GetValueOrDefault() +
                                                estrutClone.Principal.Item.ValorComplemento.GetValueOrDefault() +
                                                estrutClone.Principal.Item.ValorFilho.GetValueOrDefault();
        if (estrutClone.Principal.Item.ValorTotal == null)
            estrutClone.Principal.Item.ValorTotal = 0;

        return estrutClone;
    }
}
