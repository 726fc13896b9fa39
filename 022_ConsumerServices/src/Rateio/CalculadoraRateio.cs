using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.Rateio
{
    /// <summary>Item entering the spread: its key and gross value.</summary>
    public class ItemRateio<T>
    {
        public T Id { get; set; }
        public decimal ValorBruto { get; set; }
    }

    /// <summary>Item after the spread: its share of the surcharge and discount and its net value.</summary>
    public class ItemRateado<T> : ItemRateio<T>
    {
        public decimal ValorRateioAcrescimo { get; set; }
        public decimal ValorRateioDesconto { get; set; }
        public decimal ValorLiquido { get; set; }
    }

    /// <summary>
    /// Values of one spread. The net surcharge or discount (see RateioExtensions) is spread over
    /// Itens in proportion to ValorBase; the tip (ValorGorjetaItem) is not spread.
    /// </summary>
    public class CalculadoraRateioParam<T>
    {
        public IList<ItemRateio<T>> Itens { get; set; }
        public decimal ValorBase { get; set; }
        public decimal ValorGorjetaItem { get; set; }
        public decimal? ValorAcrescimo { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal ValorDescontoIcmsDeson { get; set; }
        public decimal ValorFinal { get; set; }
        public decimal ValorMinimoItem { get; set; }
        /// <summary>Writes each spread item to the log.</summary>
        public bool ExibirItens { get; set; }
    }

    /// <summary>
    /// Spreads the order's net surcharge or discount over its items, in proportion to each gross
    /// value, rounded to cents. The last item takes the rounding remainder, and no item's net value
    /// goes below ValorMinimoItem (the part of the discount it cannot take moves to the next items).
    /// </summary>
    public class CalculadoraRateio<T> : ILoggable
    {
        readonly CalculadoraRateioParam<T> param;

        public ILogger Logger { get; set; }

        public CalculadoraRateio(ILogger logger, CalculadoraRateioParam<T> param)
        {
            Logger = logger;
            this.param = param;
        }

        public ListResponse<ItemRateado<T>> Calcular()
        {
            try
            {
                var itens = param.Itens ?? new List<ItemRateio<T>>();
                var acrescimo = param.CalcularAcrescimo();
                var desconto = param.CalcularDesconto();
                var baseRateio = param.ValorBase > 0 ? param.ValorBase : itens.Sum(r => r.ValorBruto);

                var resultado = new List<ItemRateado<T>>();
                decimal acrescimoRestante = acrescimo, descontoRestante = desconto, baseRestante = baseRateio;

                for (int i = 0; i < itens.Count; i++)
                {
                    var item = itens[i];
                    bool ultimo = i == itens.Count - 1;

                    decimal parteAcrescimo = ultimo || baseRestante <= 0 ? acrescimoRestante : Math.Round(acrescimoRestante * item.ValorBruto / baseRestante, 2);
                    decimal parteDesconto = ultimo || baseRestante <= 0 ? descontoRestante : Math.Round(descontoRestante * item.ValorBruto / baseRestante, 2);

                    // The item keeps at least the minimum value.
                    var maximoDesconto = Math.Max(0, item.ValorBruto + parteAcrescimo - param.ValorMinimoItem);
                    if (parteDesconto > maximoDesconto)
                        parteDesconto = maximoDesconto;

                    acrescimoRestante -= parteAcrescimo;
                    descontoRestante -= parteDesconto;
                    baseRestante -= item.ValorBruto;

                    resultado.Add(new ItemRateado<T>
                    {
                        Id = item.Id,
                        ValorBruto = item.ValorBruto,
                        ValorRateioAcrescimo = parteAcrescimo,
                        ValorRateioDesconto = parteDesconto,
                        ValorLiquido = item.ValorBruto + parteAcrescimo - parteDesconto
                    });
                }

                if (param.ExibirItens)
                {
                    foreach (var r in resultado)
                        Logger?.WriteInfo($"Rateio item {r.Id}: bruto {r.ValorBruto}, acréscimo {r.ValorRateioAcrescimo}, desconto {r.ValorRateioDesconto}, líquido {r.ValorLiquido}");
                }

                return new ListResponse<ItemRateado<T>>(resultado);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemRateado<T>>(ex);
            }
        }
    }
}
