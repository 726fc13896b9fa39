using System;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>Percentage arithmetic of the order totals, rounded to cents.</summary>
    internal static class CalculoHelper
    {
        /// <summary>The amount a percentage gives over the base: 10% of 123.45 is 12.35.</summary>
        public static decimal CalcularValor(decimal baseCalculo, decimal percentual)
            => Math.Round(baseCalculo * percentual / 100M, 2, MidpointRounding.AwayFromZero);

        /// <summary>The percentage a value is of the base; a zero base gives zero.</summary>
        public static decimal CalcularPercentual(decimal baseCalculo, decimal valor)
            => baseCalculo == 0 ? 0 : Math.Round(valor * 100M / baseCalculo, 2, MidpointRounding.AwayFromZero);
    }
}
