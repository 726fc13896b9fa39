/*
 * Carries one TEF transaction: its identifiers and references, the operation code with its
 * description, status and pending flags, confirmation, reversal and cancellation data, partner and
 * acquirer codes, amounts and product information.
 */
using System;

namespace Consumer.Services.Tef
{
    public class TefTransacaoDto
    {
        public long Codigo { get; set; }
        public string PontoCaptura { get; set; }

        public DateTime CriadoEm { get; set; }
        public string Operacao { get; set; }
        public string OperacaoDescricao { get; set; }
        public bool RequerConfirmacao { get; set; }
        public string NomeProvedor { get; set; }

        public string RefTranLocal { get; set; }
        public string RefTranPayGo { get; set; }
        public string RefTranProvedor { get; set; }

        public string CodigoAutorizacao { get; set; }

        public string Momento { get; set; }
        /// <summary>
        /// The amount is text here, alongside the separate nullable decimal ValorTransacao below.
        /// The two are not kept in step by this class.
        /// </summary>
        public string Valor { get; set; }
        public string CartaoNome { get; set; }
        public short Status { get; set; }
        public bool Pendente { get; set; }

        public string TipoConfirmacao { get; set; }

        /// <summary>
        /// Nullable, so a transaction lacking a confirmation, reversal or cancellation can leave
        /// these unset.
        /// </summary>
        public DateTime? ConfirmadoEm { get; set; }

        public DateTime? EstornadoEm { get; set; }

        public long? CodigoTransacaoEstorno { get; set; }

        public DateTime? CanceladoEm { get; set; }

        public string CodigoCancelamento { get; set; }

        public short? CodigoParceiro { get; set; }

        public int? CodigoAdquirente { get; set; }

        public decimal? ValorTransacao { get; set; }
        public string NomeProduto { get; set; }
        public string TipoTransacao { get; set; }
    }
}
