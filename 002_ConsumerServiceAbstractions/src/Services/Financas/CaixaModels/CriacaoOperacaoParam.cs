/*
 * Input for recording one cash operation: a Tipo code, a single Valor, the user, the payment
 * method, and an optional time, category and supplier.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    public class CriacaoOperacaoParam
    {
        public string Tipo { get; set; }

        public decimal Valor { get; set; }

        public int CodigoUsuario { get; set; }

        public string Observacao { get; set; }

        public int CodigoFormaPagamento { get; set; }

        public DateTime? Momento { get; set; }
        
        public int? CodigoCategoria { get; set; }

        public int? CodigoFornecedor { get; set; }
    }
}
