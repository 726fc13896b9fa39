/*
 * Splits the net of a rate parameter's surcharge and discount into one positive side:
 * ValorAcrescimo minus ValorDesconto, with missing values as zero. CalcularAcrescimo returns a
 * positive net and CalcularDesconto the absolute value of a negative one; the other returns zero.
 * Example: acrescimo 10 and desconto 25 give 0 and 15.
 */
using System;

namespace Consumer.Services.Rateio
{
    public static class RateioExtensions
    {
        public static decimal CalcularAcrescimo<T>(this CalculadoraRateioParam<T> self)
        {
            decimal resultado = 0;
            decimal valorAcrescimoTotal = self.ValorAcrescimo.GetValueOrDefault() - self.ValorDesconto.GetValueOrDefault();

            if (valorAcrescimoTotal > 0)
            {
                resultado = valorAcrescimoTotal;
            }

            return resultado;
        }

        public static decimal CalcularDesconto<T>(this CalculadoraRateioParam<T> self)
        {
            decimal resultado = 0;

            decimal valorAcrescimoTotal = self.ValorAcrescimo.GetValueOrDefault() - self.ValorDesconto.GetValueOrDefault();

            if (valorAcrescimoTotal < 0)
            {
                resultado = Math.Abs(valorAcrescimoTotal);
            }

            return resultado;
        }

    }
}
