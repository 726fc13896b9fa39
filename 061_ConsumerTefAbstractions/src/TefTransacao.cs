using System;

namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Uma transação TEF como o repositório a grava e devolve (colunas de TEFTRANPAYGO). Momento and
    /// Valor are kept as the text the terminal sent.
    /// </summary>
    public class TefTransacao
    {
        public long ID { get; set; }
        public DateTime CriadoEm { get; set; }
        public string PontoCaptura { get; set; }
        public string Operacao { get; set; }
        /// <summary>"1" when the transaction must be confirmed.</summary>
        public string RequerConfirmacao { get; set; }
        public string NomeProvedor { get; set; }
        public string IDEstabelecimento { get; set; }
        public string RefTransacaoLocal { get; set; }
        public string RefTransacaoPayGo { get; set; }
        public string RefTransacaoProvedor { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string Momento { get; set; }
        public string Valor { get; set; }
        public string CartaoTipo { get; set; }
        public string CartaoNome { get; set; }
        public string Mensagem { get; set; }
        public string RefTransacaoLocalOrig { get; set; }
        public short? CodigoParceiro { get; set; }
        public short Status { get; set; }
        public string TipoConfirmacao { get; set; }
        public DateTime? ConfirmadoEm { get; set; }
        public DateTime? EstornadoEm { get; set; }
        public int? CodigoAdquirente { get; set; }
        /// <summary>Used with NomeProvedor to find or create the acquirer when CodigoAdquirente is null.</summary>
        public string CnpjAdquirente { get; set; }
        public string NomeProduto { get; set; }
        /// <summary>"TEF" or "PIX".</summary>
        public string TipoTransacao { get; set; }
    }
}
