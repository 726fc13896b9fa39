using CALVONO.Common;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Service fee and discount: amount from a percentage of a base, or percentage an amount is of
    /// a base. Amounts are money (PEDIDOS.TOTALSERVICO/TOTALDESCONTO, NUMERIC(18,2)) and round to 2
    /// places; percentages are stored in NUMERIC(18,4) columns and round to 4 places. Both round
    /// halves away from zero, as Helper.ToDecimalRound does for money.
    /// </summary>
    public static class CalculoHelper
    {
        /// <summary>E.g. 10 percent of 200 gives 20.00.</summary>
        public static decimal CalcularValor(decimal baseCalculo, decimal percentual)
        {
            return (baseCalculo * percentual / 100m).ToDecimalRound(2).GetValueOrDefault();
        }

        /// <summary>
        /// Same as above when the percentage is above zero; a zero or negative percentage means the
        /// amount was fixed, so <paramref name="valorAtual"/> is kept.
        /// </summary>
        public static decimal CalcularValor(decimal baseCalculo, decimal percentual, decimal valorAtual)
        {
            return percentual > 0 ? CalcularValor(baseCalculo, percentual) : valorAtual;
        }

        /// <summary>E.g. 20 on a base of 200 gives 10.0000. A zero base gives 0.</summary>
        public static decimal CalcularPercentual(decimal baseCalculo, decimal valor)
        {
            if (baseCalculo == 0)
                return 0;
            return (valor * 100m / baseCalculo).ToDecimalRound(4).GetValueOrDefault();
        }
    }
}
