/*
 * Rounds, formats and pads decimal values for display and fixed-width text. The
 * ConverterComCasasDecimais family builds a custom format string with a chosen number of decimal
 * places and applies it in en-US or pt-BR culture, showing null decimals as zero. Other helpers
 * turn a percentage into a multiplier, drop trailing zeros, build zero-padded fixed-length text
 * and map a sentinel value to null.
 */
using System;
using System.Globalization;
using System.Text;

namespace CALVONO.Common.Extensions
{
    public static class DecimalExtensions
    {
        public static decimal TruncarValor(this decimal self)
        {
            // Rounds, not truncates, to two places with halves away from zero: 2.345 becomes 2.35
            // and -2.345 becomes -2.35.
            return Math.Round(self, 2, MidpointRounding.AwayFromZero);
        }

        private static string ConverterComCasasDecimais(this decimal valor, int casas, CultureInfo cultura, bool opcional = false)
        {
            StringBuilder parteDecimalCasa = new StringBuilder();

            // With opcional the first two places are mandatory '0' and later ones optional '#', so
            // casas 4 gives ".00##"; casas 0 leaves the fraction pattern empty.
            for (int i = 1; i <= casas; i++)
            {
                if (opcional && i > 2)
                {
                    parteDecimalCasa.Append("#");
                }
                else
                {
                    parteDecimalCasa.Append("0");
                }
            }

            if (parteDecimalCasa.Length > 0)
            {
                parteDecimalCasa.Insert(0, $".");
            }

            // The leading "0" keeps one integer digit and adds no grouping, and '.' becomes the
            // culture's separator: 1234.5m with two places gives "1234.50" in en-US and "1234,50"
            // in pt-BR.
            string parteDecimal = $"0{parteDecimalCasa.ToString()}";

            return valor.ToString(parteDecimal, cultura);
        }

        public static string ConverterComCasasDecimais(this decimal valor, int casas, bool opcional = false)
        {   
            CultureInfo cultura = CultureInfo.CreateSpecificCulture("en-US");
            return valor.ConverterComCasasDecimais(casas, cultura, opcional);
        }

        public static string ConverterComCasasDecimais(this decimal? d, int casas)
        {
            // A null value prints as zero, e.g. "0.00" for two places.
            return (d != null ? d.Value : 0.0m).ConverterComCasasDecimais(casas);
        }

        public static string ConverterComCasasDecimaisBr(this decimal self)
        {
            return self.ConverterComCasasDecimaisBr(2);
        }

        public static string ConverterComCasasDecimaisBr(this decimal self, int casas)
        {
            CultureInfo cultura = CultureInfo.CreateSpecificCulture("pt-BR");
            return self.ConverterComCasasDecimais(casas, cultura);
        }

        public static string ConverterComCasasDecimaisBr(this decimal? self, int casas)
        {
            return (self != null ? self.Value : 0.0m).ConverterComCasasDecimaisBr(casas);
        }

        public static string TruncarZerosDireitaBr(this decimal self)
        {
            // G29 prints every significant digit without trailing zeros: 1.500m becomes "1,5" in
            // pt-BR.
            return self.ToString("G29", CultureInfo.CreateSpecificCulture("pt-BR"));
        }

        public static string TruncarZerosDireitaBr(this decimal? self)
        {
            string strTrunc = "";

            // A null value gives an empty string rather than "0".
            if (self == null)
                return strTrunc;

            strTrunc = self.GetValueOrDefault().TruncarZerosDireitaBr();
            return strTrunc;
        }

        public static decimal RetornarMultiplicador(this decimal self)
        {
            // Treats the value as a percentage: 15 gives (100 - 15) / 100 = 0.85, and values above
            // 100 give a negative multiplier.
            return (100 - self) / 100;
        }

        public static decimal RetornarMultiplicador(this decimal? self)
        {
            decimal multiplicador = 0;

            if (self != null)
            {
                multiplicador = self.Value;
            }

            // A null percentage counts as 0 and so yields a multiplier of 1.
            return multiplicador.RetornarMultiplicador();
        }

        public static string ParaTextoFormato(this decimal self, int tamanhoMaximo, Byte nroDigitosDecimais, string separadorDecimal = ".", string prencimentoEsquerda = "0")
        {
            CultureInfo cultura = new CultureInfo("en-US");

            // General format in en-US uses '.' as separator, so the text can be split on it below.
            string parte = self.ToString("G", cultura);
            parte = parte.Replace(",", "");

            int indSeparadorDecimal = parte.IndexOf(".");
            if (indSeparadorDecimal < 0)
            {
                // Without a '.', the whole text is the integer part and the fraction starts empty.
                indSeparadorDecimal = parte.Length;
            }

            string parteInteira = parte.Substring(0, indSeparadorDecimal);

            string parteDecimal = "";
            if (indSeparadorDecimal + 1 < parte.Length)
            {
                parteDecimal = parte.Substring(indSeparadorDecimal + 1);
            }

            // The fraction is padded with zeros or cut, never rounded: 12.345m with two digits
            // gives "12.34".
            if (parteDecimal.Length < nroDigitosDecimais)
            {
                parteDecimal = parteDecimal.PadRight(nroDigitosDecimais, '0');
            }
            else if (parteDecimal.Length > nroDigitosDecimais)
            {
                parteDecimal = parteDecimal.Substring(0, nroDigitosDecimais);
            }

            // The separator is inserted even with zero decimal digits, giving e.g. "12."; a minus
            // sign stays in the integer part, so left padding goes in front of it.
            parte = $"{parteInteira}{separadorDecimal}{parteDecimal}";

            // The length counts separator and sign; text that is too long throws rather than being
            // cut.
            if (parte.Length > tamanhoMaximo)
            {
                throw new Exception(String.Format("Tamanho excedido (permitido: {0} - atual: {1}", tamanhoMaximo, parte.Length));
            }

            if (parte.Length < tamanhoMaximo && !String.IsNullOrEmpty(prencimentoEsquerda))
            {
                // prencimentoEsquerda must be exactly one character or Convert.ToChar throws; e.g.
                // 7.5m, size 8, two digits: "7.50" becomes "00007.50".
                parte = parte.PadLeft(tamanhoMaximo, Convert.ToChar(prencimentoEsquerda));
            }

            return parte;
        }

        public static decimal? RetornarNuloSe(this decimal self, decimal valor)
        {
            decimal? retorno = null;

            // Decimal equality ignores scale, so 0.00m matches valor 0 and gives null, while 5m
            // with valor 0 stays 5.
            if (self != valor)
            {
                retorno = self;
            }

            return retorno;
        }

        public static decimal? RetornarNuloSe(this decimal? self, decimal valor)
        {
            decimal? retorno = null;

            // A null input stays null whatever valor is.
            if (self != null)
            {
                retorno = self.Value.RetornarNuloSe(valor);
            }

            return retorno;
        }
    }
}
