using CALVONO.Common.Extensions;

namespace CALVONO.Common
{
    /// <summary>
    /// Numbers differ from MeioPagamentoFiscal for the same method: Pix is 18 here and 17 there.
    /// Convert between the two by explicit mapping, not by cast.
    /// </summary>
    public enum FormasPagamento : short
    {
        Dinheiro = 1,
        Cheque = 2,
        CartaoCredito = 3,
        CartaoDebito = 4,
        CreditoLoja = 5,
        ValeAlimentacao = 10,
        ValeRefeicao = 11,
        ValePresente = 12,
        ValeCombustivel = 13,
        ///
        /// Pago pela Cielo Online
        /// 
        CieloOnline = 15,
        ///
        /// Pago pelo Pagseguro Online
        /// 
        PagSeguroOnline = 16,
        DepositoBancario = 17,
        PixPagtoInstantaneo = 18,
        TransferenciaBancaria = 19,
        ProgramaFidelidade = 20,
        ///
        /// Pedidos iFood sao pre-pagos.
        /// 
        iFoodOnline = 14,
        PixOnline = 21,
        DidiFoodOnline = 22,
        KeetaFoodOnline = 23,
        /// <summary>
        /// Pedidos sem Pagamento Informado. Apenas para Adequacao de Pedidos MeldaNia para nosso Sistema.
        /// </summary>
        SemPagamento = 90,
        /// <summary>
        /// Outros
        /// </summary>
        Outros = 99,

        // Other names the callers use for the same stored values.
        Cash = Dinheiro,
        /// <summary>
        /// Cash equals 1 and TRANSPIX equals 18, the same as their targets.
        /// </summary>
        TRANSPIX = PixPagtoInstantaneo
    }
}
