/*
 * Builds directory paths for fiscal files in the form DiretorioBase, year, month, NomeEstacao,
 * Modelo. GeneratePartialPath takes year and month from the access key in the file name when the
 * key parses as valid, and from the given date otherwise; GenerateSourceBasePath always uses the
 * date. Modelo, NomeEstacao and DiretorioBase must be set before either method is called, since
 * key parsing and every path use them.
 */
using System;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects;
using MelvoLix;
using CALVONO.Common.Fiscal;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services;
using System.IO;

namespace Consumer.Services.V20.Fiscal
{
    public class FiscalPartialPathGenerator : IPartialPathGenerator
    {
        private readonly ILogger logger;

        public ModelosDocumentoFiscal Modelo { get; set; }
        public string NomeEstacao { get; set; }
        public string DiretorioBase { get; set; }

        public FiscalPartialPathGenerator(ILogger logger)
        {
            this.logger = logger;
        }

        ChaveAcessoNota RecuperarChaveAcessoNF(string caminhoArquivo)
        {
            ChaveAcessoNota chave = null;

            // The key is the part of the file name, without its extension, before the first
            // hyphen. A name made only of hyphens leaves nothing to parse and returns null.
            string[] espaco = Path.GetFileNameWithoutExtension(caminhoArquivo).Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            if (espaco.Length == 0)
            {
                logger?.WriteAlert($"Caminho inválido: {caminhoArquivo}");

                return chave;
            }

            string nomeArquivo = espaco[0];

            ChaveAcessoNota chaveAcesso = ChaveAcessoNF.Parse(logger, nomeArquivo, Modelo);

            if (!chaveAcesso.Valida)
            {
                logger?.WriteAlert($"Chave inválida: {chaveAcesso.Chave}");

                return chave;
            }

            chave = chaveAcesso;

            return chave;
        }

        string ConcatenarCaminho(int ano, int mes)
        {
            string anoS = ano.ToString();
            // The month goes through PreencherComZerosEsquerda(2), while the year uses plain
            // ToString.
            string mesS = mes.PreencherComZerosEsquerda(2);
            string modeloS = Modelo.ToString();

            return Path.Combine(DiretorioBase, anoS, mesS, NomeEstacao, modeloS);
        }

        public string GeneratePartialPath(string fileName, DateTime dataReferencia)
        {
            int anoRef = dataReferencia.Year;
            int mesRef = dataReferencia.Month;

            ChaveAcessoNota chaveNotaNFe = RecuperarChaveAcessoNF(fileName);

            if (chaveNotaNFe?.Valida == true)
            {
                // The key holds a short year, so 2000 is added to it. An invalid or missing key
                // keeps the year and month of dataReferencia.
                anoRef = 2000 + Helper.ToInt32(chaveNotaNFe.AnoEmissao);
                mesRef = Helper.ToInt32(chaveNotaNFe.MesEmissao);
            }

            return ConcatenarCaminho(anoRef, mesRef);
        }

        public string GenerateSourceBasePath(DateTime issuedAt)
        {
            int anoRef = issuedAt.Year;
            int mesRef = issuedAt.Month;

            return ConcatenarCaminho(anoRef, mesRef);
        }
    }
}
