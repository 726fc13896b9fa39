/*
 * Turns the text reply of a note query into typed rows. CamposNF builds the list of field names
 * asked for in the query. RetornoConsultaNFParser.Parse then reads each reply line as values in
 * that same order and fills one DadosNFViewModel per line inside a RetornoConsultaNF, which also
 * keeps the raw reply. The names given to Parse must match the ones asked for, or values land in
 * the wrong properties.
 */
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MelvoLix.Commom
{
    /// <summary>One note of a query reply.</summary>
    public class DadosNFViewModel
    {
        public string Linha { get; set; }
        public string Chave { get; set; }
        public int? CodNF { get; set; }
        public int? Serie { get; set; }
        public int? NumNF { get; set; }
        public short? CodStat { get; set; }
        public string Situacao { get; set; }
        public string SituacaoEdoc { get; set; }
        public string ModoEntrada { get; set; }
        public string NumeroProtocolo { get; set; }
        public long? NumProtCancelamento { get; set; }
        public string JustCancelamento { get; set; }
        public DateTime? DataEmissao { get; set; }
        public decimal? ValorTotal { get; set; }
        public string DocumentoDestinatario { get; set; }
    }

    public class RetornoConsultaNF
    {
        public string MensagemOriginal { get; set; }
        public List<DadosNFViewModel> Itens { get; set; } = new List<DadosNFViewModel>();
        /// <summary>
        /// Also true for a reply made only of blank lines, since Parse drops empty lines and adds
        /// no row.
        /// </summary>
        public bool NenhumItemEncontrado => Itens.Count == 0;
    }

    /// <summary>Field names asked from the sending service; the parser maps them onto <see cref="DadosNFViewModel"/>.</summary>
    public static class CamposNF
    {
        public const string CamposConsultaOffline = "chavenota,cnf,serie,nnf,cstat,situacao,situacaoedoc,modoentrada,nprotocolo,nprotcancelamento,justcancelamento,dtemissao,vnf";
        public const string CamposConsultaOfflineSat = "chavenota,cnf,serie,nnf,cstat,situacao,nprotocolo,dtemissao,vnf";
        public const string CamposConsultaNFe = "chavenota,cnf,serie,nnf,cstat,situacao,nprotocolo,nprotcancelamento,justcancelamento,dtemissao,vnf";

        /// <summary>
        /// NFC-e gets the 13 offline fields, NF-e the 11 of CamposConsultaNFe, and any other model
        /// the 9 of the SAT list. Each call splits the constant into a new list.
        /// </summary>
        public static List<string> SelecionarCamposConsulta(ModelosDocumentoFiscal modelo)
            => (modelo == ModelosDocumentoFiscal.NFCe ? CamposConsultaOffline : modelo == ModelosDocumentoFiscal.NFe ? CamposConsultaNFe : CamposConsultaOfflineSat).Split(',').ToList();
    }

    /// <summary>Reads a query reply: one note per line, the values in the order of the asked fields.</summary>
    public class RetornoConsultaNFParser
    {
        private readonly ILogger logger;
        private readonly ModelosDocumentoFiscal modelo;

        public RetornoConsultaNFParser(ILogger logger, ModelosDocumentoFiscal modelo)
        {
            this.logger = logger;
            this.modelo = modelo;
        }

        public SingleResponse<RetornoConsultaNF> Parse(string retorno, string[] campos, string separador = ",")
        {
            var resultado = new RetornoConsultaNF { MensagemOriginal = retorno };
            if (string.IsNullOrWhiteSpace(retorno))
                return new SingleResponse<RetornoConsultaNF>(resultado);
            // A reply that begins with EXCEPTION comes back as a failure carrying its own text,
            // with no rows.
            if (retorno.StartsWith("EXCEPTION"))
                return new SingleResponse<RetornoConsultaNF>(false, retorno, resultado);
            try
            {
                // Empty lines are dropped, so a trailing line break adds no blank row.
                foreach (var linha in retorno.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Empty fields are kept, so each value stays at the index of its field name.
                    var valores = linha.Split(new[] { separador }, StringSplitOptions.None);
                    var nf = new DadosNFViewModel { Linha = linha };
                    // Names and values are paired by position up to the shorter list. With 9 names
                    // and a line of 7 values, the last two properties stay null. Extra values are
                    // ignored.
                    for (int i = 0; i < campos.Length && i < valores.Length; i++)
                        Atribuir(nf, campos[i].Trim().ToLowerInvariant(), valores[i].Trim());
                    resultado.Itens.Add(nf);
                }
                return new SingleResponse<RetornoConsultaNF>(resultado);
            }
            catch (Exception ex)
            {
                // A value that fails to parse, such as a non-numeric serie, stops the whole reply
                // here. Rows read before it stay in resultado, which goes back with the failure.
                logger?.WriteError(ex);
                return new SingleResponse<RetornoConsultaNF>(false, $"Retorno da consulta ({modelo}) inválido: {retorno}", resultado);
            }
        }

        private static void Atribuir(DadosNFViewModel nf, string campo, string valor)
        {
            // An empty value leaves the property null and never reaches the number parsers.
            if (valor.Length == 0) return;
            // Names arrive trimmed and lower-cased by Parse. An unknown name is skipped.
            switch (campo)
            {
                case "chavenota": nf.Chave = valor; break;
                case "cnf": nf.CodNF = int.Parse(valor); break;
                case "serie": nf.Serie = int.Parse(valor); break;
                case "nnf": nf.NumNF = int.Parse(valor); break;
                case "cstat": nf.CodStat = short.Parse(valor); break;
                case "situacao": nf.Situacao = valor; break;
                case "situacaoedoc": nf.SituacaoEdoc = valor; break;
                case "modoentrada": nf.ModoEntrada = valor; break;
                case "nprotocolo": nf.NumeroProtocolo = valor; break;
                case "nprotcancelamento": nf.NumProtCancelamento = long.Parse(valor); break;
                case "justcancelamento": nf.JustCancelamento = valor; break;
                case "dtemissao": nf.DataEmissao = DateTime.Parse(valor, CultureInfo.InvariantCulture); break;
                case "docdest": nf.DocumentoDestinatario = valor; break;
                // Invariant culture, as for dtemissao above: 1234.56 reads with a dot as the
                // decimal mark, whatever the machine's locale.
                case "vnf": nf.ValorTotal = decimal.Parse(valor, CultureInfo.InvariantCulture); break;
            }
        }
    }
}
