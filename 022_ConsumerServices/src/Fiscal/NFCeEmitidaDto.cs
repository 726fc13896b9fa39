/*
 * Carries the display data of one issued note: identifiers, issue time, series and number, status
 * text, recipient document, cancel reason, access key, protocol, XML paths and amounts.
 */
using System;

namespace Consumer.Services.Fiscal
{
    public class NFCeEmitidaDto
    {
        public long Codigo { get; set; }
        public int CodigoPedido { get; set; }
        public DateTime? DataHoraEmissao { get; set; }
        public int Serie { get; set; }
        public int Numero { get; set; }
        public string SituacaoDescricao { get; set; }
        public string TipoDocumentoDestinatarioNome { get; set; }
        public string NumeroDocumentoDestinatario { get; set; }
        public string JustificativaCancelamento { get; set; }
        public string ChaveAcesso { get; set; }
        /// <summary>
        /// Subtotal, Acrescimo, Desconto and TipoEmissao have internal setters, so only code in
        /// this assembly can assign them.
        /// </summary>
        public decimal? Subtotal { get; internal set; }
        public decimal? Acrescimo { get; internal set; }
        public decimal? Desconto { get; internal set; }
        public decimal Valor { get; set; }
        public short? TipoEmissao { get; internal set; }
        public string NumeroProtocolo { get; set; }
        public string XmlCopiado { get; set; }
        public string CaminhoXml { get; set; }
    }
}
