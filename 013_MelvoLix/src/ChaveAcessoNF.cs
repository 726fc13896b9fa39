/*
 * Decodes 44-digit access keys into ChaveAcessoNota objects and builds new keys with their check
 * digit. Parse checks the length and then picks a fixed-position layout by document model: one
 * layout for NFe/NFCe and another for CFeSAT and its cancellation. Any other model, a wrong length
 * or a conversion failure leaves Valida false. Montar validates a ComposicaoChaveAcessoParam,
 * joins its zero-padded fields into 43 digits and appends the modulo-11 digit from
 * CalcularDigitoVerificador.
 */
using Consumer.CommonObjects.Logging;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using System;
using Consumer.Utils.Extensions.Logging;

namespace MelvoLix
{
    /// <summary>
    /// Criar método para retornar Chave de Acesso
    /// </summary>
    public static class ChaveAcessoNF
    {
        #region Decodificar Chave NF  

        /// <summary>
        /// NFe/NFCe layout by offset: CodigoUF 0-1, year and month 2-5, CnpjEmitente 6-19, model
        /// 20-21, Serie 22-24, Numero 25-33, FormaEmissao 34, random code 35-42 and check digit 43.
        /// A non-digit field makes Convert throw before the note is returned.
        /// </summary>
        private static ChaveAcessoNota DecodificarChaveNFCe(string chave)
        {
            var chaveAcessoNF = new ChaveAcessoNota(chave);

            chaveAcessoNF.Valida = true;
            chaveAcessoNF.CodigoUF = Convert.ToInt16(chave.Substring(0, 2));
            chaveAcessoNF.AnoMesEmissao = chave.Substring(2, 4);
            chaveAcessoNF.AnoEmissao = chave.Substring(2, 2);
            chaveAcessoNF.MesEmissao = chave.Substring(4, 2);
            chaveAcessoNF.CnpjEmitente = chave.Substring(6, 14);
            chaveAcessoNF.ModeloDocumento = Convert.ToInt16(chave.Substring(20, 2));
            chaveAcessoNF.Serie = Convert.ToInt32(chave.Substring(22, 3));
            chaveAcessoNF.Numero = Convert.ToInt32(chave.Substring(25, 9));
            chaveAcessoNF.FormaEmissao = Convert.ToInt16(chave.Substring(34, 1));
            chaveAcessoNF.CodigoNumericoAleatorio = Convert.ToInt32(chave.Substring(35, 8));
            chaveAcessoNF.DigitoVerificador = Convert.ToInt16(chave.Substring(43, 1));
            chaveAcessoNF.Valida = true;
            return chaveAcessoNF;
        }

        /// <summary>
        /// The CFe SAT layout differs after the model: Serie takes 9 digits (22-30), Numero takes 6
        /// (31-36) and CodigoNumericoAleatorio takes 6 (37-42). FormaEmissao has no position in the
        /// key and is set to 0.
        /// </summary>
        private static ChaveAcessoNota DecodificarChaveCFeSat(string chave)
        {
            var chaveAcessoNF = new ChaveAcessoNota(chave)
            {
                CodigoUF = Convert.ToInt16(chave.Substring(0, 2)),
                AnoMesEmissao = chave.Substring(2, 4),
                AnoEmissao = chave.Substring(2, 2),
                MesEmissao = chave.Substring(4, 2),
                CnpjEmitente = chave.Substring(6, 14),//Número do CNPJ do emissor +do desenvolvedor
                ModeloDocumento = Convert.ToInt16(chave.Substring(20, 2)),
                Serie = Convert.ToInt32(chave.Substring(22, 9)),
                Numero = Convert.ToInt32(chave.Substring(31, 6)),
                FormaEmissao = 0,
                CodigoNumericoAleatorio = Convert.ToInt32(chave.Substring(37, 6)),
                DigitoVerificador = Convert.ToInt16(chave.Substring(43, 1)),
                Valida = true
            };
            return chaveAcessoNF;
        }
        #endregion
        /// <summary>
        /// For a non-null key this does not throw: the result always carries the given chave, and
        /// Valida is false unless a decoder finishes.
        /// </summary>
        public static ChaveAcessoNota Parse(ILogger logger, string chave, ModelosDocumentoFiscal modeloDocumentoFiscal)
        {
            // Default result, returned unchanged for a wrong length, an unlisted model or a decode
            // failure.
            var chaveAcessoNF = new ChaveAcessoNota(chave);

            // Length is read outside the try, so a null chave throws here instead of returning an
            // invalid note.
            if (chave.Length != 44)
                return chaveAcessoNF;

            try
            {
                switch (modeloDocumentoFiscal)
                {
                    case ModelosDocumentoFiscal.NFe:
                    case ModelosDocumentoFiscal.NFCe:
                        chaveAcessoNF = DecodificarChaveNFCe(chave);
                        break;
                    case ModelosDocumentoFiscal.CFeSAT:
                    case ModelosDocumentoFiscal.CFeCancelamentoSAT:
                        chaveAcessoNF = DecodificarChaveCFeSat(chave);
                        break;
                }
            }
            catch (Exception ex)
            {
                // If a decoder throws, its assignment never happens, so the invalid default from
                // above is returned. The logger may be null.
                logger?.WriteException(ex);
            }
            return chaveAcessoNF;
        }

        /// <summary>
        /// string formatada com os valores da chave
        /// </summary>
        /// <param name="composicao">Modelo contendo os dados necessarios para formatar a chave</param>
        /// <returns>Retorna string formatada com os valores da chave</returns>
        public static string Montar(ComposicaoChaveAcessoParam composicao)
        {
            // Returns an empty string instead of throwing when any input is out of range. A null
            // composicao leaves codigoUF empty and exits at the first test, before
            // composicao.Serie is read.
            string cnpjEmitente, codigoUF;

            cnpjEmitente = Helper.RetornaNumerosApenas(composicao?.CnpjEmitente ?? "");
            codigoUF = composicao?.CodigoUF ?? "";

            if (codigoUF.Length != 2 ||
                cnpjEmitente.Length != 14 ||
                composicao.Serie < 0 || composicao.Serie > 999 ||
                composicao.Numero < 1 || composicao.Numero > 999999999 ||
                composicao.TipoEmissao < 1 || composicao.TipoEmissao > 9 ||
                composicao.CodigoNumerico < 0 || composicao.CodigoNumerico > 99999999)
            {
                return "";
            }

            // Field widths 2+4+14+2+3+9+1+8 give 43 digits; for example, Serie 1 becomes 001 and
            // Numero 123 becomes 000000123.
            string chaveSemDigito = codigoUF +
                                    composicao.DataEmissao.ToString("yyMM") +
                                    cnpjEmitente +
                                    composicao.Modelo.ToString("D2") +
                                    composicao.Serie.ToString("D3") +
                                    composicao.Numero.ToString("D9") +
                                    composicao.TipoEmissao.ToString() +
                                    composicao.CodigoNumerico.ToString("D8");

            var digitoVerificador = CalcularDigitoVerificador(chaveSemDigito);
            return chaveSemDigito + digitoVerificador.ToString();
        }

        /// <summary>
        /// Modulo-11 check digit: weights 2 to 9 are applied from the rightmost digit, cycling back
        /// to 2 after 9. For 123: 3*2 + 2*3 + 1*4 = 16, 16 % 11 = 5, digit 11 - 5 = 6. Remainders 0
        /// and 1 give 0.
        /// </summary>
        private static int CalcularDigitoVerificador(string chaveSemDigito)
        {
            int peso = 0;
            int multiplicador = 2;
            for (int i = chaveSemDigito.Length - 1; i >= 0; i--)
            {
                // Subtracting 48 turns an ASCII digit character into its numeric value, so every
                // character must be a digit.
                peso += (chaveSemDigito[i] - 48) * multiplicador;
                multiplicador = multiplicador == 9 ? 2 : multiplicador + 1;
            }

            int mod = peso % 11;
            if (mod >= 2)
                return 11 - mod;
            else
                return 0;
        }
    }

    /// <summary>
    /// Result of Parse. Fields other than Chave are filled only when a decoder completes.
    /// </summary>
    public class ChaveAcessoNota
    {
        public bool Valida { get; set; }
        public string Chave { get; set; }
        public short CodigoUF { get; set; }
        public string AnoMesEmissao { get; set; }
        public string AnoEmissao { get; set; }
        public string MesEmissao { get; set; }
        public string CnpjEmitente { get; set; }
        public short ModeloDocumento { get; set; }
        /// <summary>
        /// Quando for chave de cfe SAT, essa informação é na verdade Serie NF + Tipo do emissor
        /// </summary>
        public int Serie { get; set; }
        public int Numero { get; set; }
        public short FormaEmissao { get; set; }
        public int CodigoNumericoAleatorio { get; set; }
        public short DigitoVerificador { get; set; }

        /// <summary>
        /// Starts invalid, so any early return from Parse reports failure while still carrying the
        /// input key.
        /// </summary>
        public ChaveAcessoNota(string chave)
        {
            Chave = chave;
            Valida = false;
        }
    }

    /// <summary>
    /// Input for Montar. Values outside its ranges make Montar return an empty string.
    /// </summary>
    public class ComposicaoChaveAcessoParam
    {
        public string CodigoUF { get; set; }
        public DateTime DataEmissao { get; set; }
        public string CnpjEmitente { get; set; }
        public int Modelo { get; set; }
        public int Serie { get; set; }
        public int Numero { get; set; }
        public int TipoEmissao { get; set; } //1 normal / 6 para contingência off-line
        public int CodigoNumerico { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field is a value type or a string, so
        /// changing the copy does not touch the original.
        /// </summary>
        public ComposicaoChaveAcessoParam Copiar()
        {
            return (ComposicaoChaveAcessoParam)this.MemberwiseClone();
        }
    }
}
