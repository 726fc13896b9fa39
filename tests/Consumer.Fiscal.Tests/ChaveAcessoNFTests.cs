/*
 * Checks the 44-digit fiscal access key. Montar builds it from the composition fields plus a
 * mod-11 check digit. Parse splits a key back into fields under the NF-e/NFC-e layout or the CF-e
 * SAT layout. Out-of-range fields or a null composition give no key, and a short key or a key with
 * letters parses as invalid.
 */
using System;
using CALVONO.Common.Fiscal;
using MelvoLix;
using Xunit;

namespace Consumer.Fiscal.Tests
{
    public class ChaveAcessoNFTests
    {
        /// <summary>
        /// The CNPJ is given with punctuation, and the expected keys hold only its 14 digits.
        /// </summary>
        private static ComposicaoChaveAcessoParam Composicao(int modelo = 65, int codigoNumerico = 12345678) => new ComposicaoChaveAcessoParam
        {
            CodigoUF = "35",
            DataEmissao = new DateTime(2024, 5, 10),
            CnpjEmitente = "11.222.333/0001-81",
            Modelo = modelo,
            Serie = 1,
            Numero = 42,
            TipoEmissao = 1,
            CodigoNumerico = codigoNumerico
        };

        // Check digits worked out by hand: weights 2..9 from the right, 11 - (sum mod 11).
        // 65: sum 498, 498 mod 11 = 3, digit 8.   55: sum 490, mod 6, digit 5.
        // cNF 12345680 leaves remainder 1 and cNF 12345685 remainder 0: both give digit 0.
        [Theory]
        [InlineData(65, 12345678, "35240511222333000181650010000000421123456788")]
        [InlineData(55, 12345678, "35240511222333000181550010000000421123456785")]
        [InlineData(65, 12345680, "35240511222333000181650010000000421123456800")]
        [InlineData(65, 12345685, "35240511222333000181650010000000421123456850")]
        public void Montar_ComposesTheFieldsAndTheMod11CheckDigit(int modelo, int codigoNumerico, string esperada)
        {
            // The first key reads 35 | 2405 | 11222333000181 | 65 | 001 | 000000042 | 1 | 12345678
            // | 8, that is state, issue year-month, CNPJ, model, series, number, emission type,
            // numeric code and check digit. Remainders 0 and 1 would give 11 and 10, which are not
            // single digits, so both yield 0.
            Assert.Equal(esperada, ChaveAcessoNF.Montar(Composicao(modelo, codigoNumerico)));
        }

        [Fact]
        public void Montar_OutOfRangeFieldsGiveNoKey()
        {
            // A 13-digit CNPJ, number 0 and emission type 0 are each out of range.
            var semCnpj = Composicao(); semCnpj.CnpjEmitente = "1122233300018";
            var semNumero = Composicao(); semNumero.Numero = 0;
            var tipoEmissao = Composicao(); tipoEmissao.TipoEmissao = 0;

            // Montar returns an empty string instead of throwing, for bad fields and for null
            // alike.
            Assert.Equal("", ChaveAcessoNF.Montar(semCnpj));
            Assert.Equal("", ChaveAcessoNF.Montar(semNumero));
            Assert.Equal("", ChaveAcessoNF.Montar(tipoEmissao));
            Assert.Equal("", ChaveAcessoNF.Montar(null));
        }

        [Fact]
        public void Parse_ReadsTheNFeAndSatLayouts()
        {
            var nfce = ChaveAcessoNF.Parse(null, "35240511222333000181650010000000421123456788", ModelosDocumentoFiscal.NFCe);
            Assert.True(nfce.Valida);
            Assert.Equal(35, nfce.CodigoUF);
            Assert.Equal("2405", nfce.AnoMesEmissao);
            Assert.Equal("11222333000181", nfce.CnpjEmitente);
            Assert.Equal(65, nfce.ModeloDocumento);
            Assert.Equal(1, nfce.Serie);
            Assert.Equal(42, nfce.Numero);
            Assert.Equal(1, nfce.FormaEmissao);
            Assert.Equal(12345678, nfce.CodigoNumericoAleatorio);
            Assert.Equal(8, nfce.DigitoVerificador);

            // CF-e SAT: 9-digit series (+ issuer type), 6-digit number and random code.
            var sat = ChaveAcessoNF.Parse(null, "35240511222333000181599000123451234561234560", ModelosDocumentoFiscal.CFeSAT);
            // The SAT key reads 35 | 2405 | CNPJ | 59 | 900012345 | 123456 | 123456 | 0.
            Assert.True(sat.Valida);
            Assert.Equal(59, sat.ModeloDocumento);
            Assert.Equal(900012345, sat.Serie);
            Assert.Equal(123456, sat.Numero);
            Assert.Equal(123456, sat.CodigoNumericoAleatorio);

            // A 22-character key and a 44-character key ending in letters both give Valida false
            // rather than an exception.
            Assert.False(ChaveAcessoNF.Parse(null, "3524051122233300018165", ModelosDocumentoFiscal.NFCe).Valida);
            Assert.False(ChaveAcessoNF.Parse(null, "352405112223330001816500100000004211234567XX", ModelosDocumentoFiscal.NFCe).Valida);
        }
    }
}
