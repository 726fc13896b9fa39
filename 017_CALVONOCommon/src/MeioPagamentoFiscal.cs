/*
 * Payment-method codes used for fiscal submission, each with a Description attribute that gives
 * its display label.
 */
using System.ComponentModel;

namespace CALVONO.Common
{
    /// <summary>
    /// Meio de pagamento para envio fiscal
    /// </summary>
    public enum MeioPagamentoFiscal : short
    {
        [Description("Dinheiro")]
        Dinheiro = 1,
        [Description("Cheque")]
        Cheque = 2,
        [Description("Cartão de Crédito")]
        CartaoCredito = 3,
        [Description("Cartão de Débito")]
        CartaoDebito = 4,
        [Description("Crédito Loja")]
        CreditoLoja = 5,
        [Description("Vale Alimentação")]
        ValeAlimentacao = 10,
        [Description("Vale Refeição")]
        ValeRefeicao = 11,
        [Description("Vale Presente")]
        ValePresente = 12,
        [Description("Vale Combustível")]
        ValeCombustivel = 13,
        /// <summary>
        /// Codes 1 to 13 match FormasPagamento, but from here they are one lower: Pix is 17 here
        /// and 18 in FormasPagamento. Casting between the two enums would therefore give the wrong
        /// method, so values must be mapped by meaning. SemPagamento 90 and Outros 99 match again.
        /// </summary>
        [Description("Depósito Bancário")]
        DepositoBancario = 16,
        [Description("Pix")]
        PagamentoInstantaneoPix = 17,
        [Description("Transferência bancária, Carteira Digital")]
        TransferenciaBancaria = 18,
        [Description("Programa de fidelidade, Cashback, Crédito Virtual")]
        ProgramaFidelidade = 19,
        /// <summary>
        /// Sem pagamento no ato do Pedido.
        /// </summary>
        [Description("Sem pagamento")]
        SemPagamento = 90,
        [Description("Outros")]
        Outros = 99
    }
}
