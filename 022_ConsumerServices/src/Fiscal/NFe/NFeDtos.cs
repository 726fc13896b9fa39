/*
 * Plain data carriers for the NF-e services: a stored note with its NFeInfo for a resend, one row
 * of issued notes, and an order summary for emission. They hold no logic of their own.
 */
using System;
using Consumer.Services.Fiscal.Info.Modelos;

namespace Consumer.Services.Fiscal.NFe
{
    /// <summary>A stored NF-e with what a resend needs.</summary>
    public class NFeReenvioDto
    {
        public long Codigo { get; set; }
        public int CodNF { get; set; }
        public int Serie { get; set; }
        public int NumNF { get; set; }
        public int? CodPedido { get; set; }
        public NFeInfo NFInfo { get; set; }
    }

    public class NFeEmitidaDto
    {
        public long Codigo { get; set; }
        /// <summary>
        /// CodigoNFInfo, CodigoPedido and CodNF are nullable, so an issued row may have no header,
        /// order or note link, while Serie and Numero always hold a number.
        /// </summary>
        public long? CodigoNFInfo { get; set; }
        public int? CodigoPedido { get; set; }
        public DateTime? DataHoraEmissao { get; set; }
        public int? CodNF { get; set; }
        public int Serie { get; set; }
        public int Numero { get; set; }
        public string SituacaoDescricao { get; set; }
        public string TipoDocumentoDestinatarioNome { get; set; }
        public string NumeroDocumentoDestinatario { get; set; }
        public string JustificativaCancelamento { get; set; }
        public decimal? Valor { get; set; }
        public string XmlCopiado { get; set; }
        public string CaminhoXml { get; set; }
        public string ChaveAcesso { get; set; }
        public short? CodNFTipo { get; set; }
        public string NFTipoNome { get; set; }
    }

    public class NFeEmitirDto
    {
        public int CodigoPedido { get; set; }
        public DateTime? DataFechamento { get; set; }
        public int? Numero { get; set; }
        public decimal? TotalItens { get; set; }
        public decimal? TotalServico { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal? TotalDesconto { get; set; }
        public decimal? TotalDescontoIcmsDeson { get; set; }
        public decimal? ValorTroco { get; set; }
        public string NomeColaborador { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Total is the only amount that cannot be null; the other totals and the change may be
        /// null.
        /// </summary>
        public decimal Total { get; set; }
        public string Status { get; set; }
    }
}
