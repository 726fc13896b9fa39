/*
 * Carries one cash session: the user's code and name, opening and closing times, the opening
 * balance, two nullable closing balances and a note.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    public class CaixaDto
    {
        public int Codigo { get; set; }

        public int CodigoUsuario { get; set; }

        public DateTime DataAbertura { get; set; }

        /// <summary>
        /// Nullable, so a session with no closing time can be represented.
        /// </summary>
        public DateTime? DataFechamento { get; set; }

        public decimal SaldoInicial { get; set; }

        public decimal? SaldoFinal { get; set; }

        public decimal? SaldoFinalInformado { get; set; }

        public string Observacao { get; set; }

        public string NomeUsuario { get; set; }
    }
}
