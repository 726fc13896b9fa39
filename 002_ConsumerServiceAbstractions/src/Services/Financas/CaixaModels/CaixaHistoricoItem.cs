/*
 * One row of cash-session history: the session's dates and balances, the user's login and name, a
 * status text, and three totals named after the movement types in TiposMovimentacaoCaixa.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    public class CaixaHistoricoItem
    {
        public int Codigo { get; set; }

        public int CodigoUsuario { get; set; }

        public DateTime DataAbertura { get; set; }

        public DateTime? DataFechamento { get; set; }

        /// <summary>
        /// Nullable here, unlike SaldoInicial on CaixaDto.
        /// </summary>
        public decimal? SaldoInicial { get; set; }

        public decimal? SaldoFinal { get; set; }

        public decimal? SaldoFinalInformado { get; set; }

        public string Observacao { get; set; }

        public string Login { get; set; }

        public string Nome { get; set; }

        public string StatusCaixa { get; set; }

        /// <summary>
        /// The three totals are non-nullable decimals, so each is zero when not set.
        /// </summary>
        public decimal EntradaAcrescimo { get; set; }

        public decimal SaidaDespesa { get; set; }

        public decimal SaidaSangria { get; set; }
    }
}
