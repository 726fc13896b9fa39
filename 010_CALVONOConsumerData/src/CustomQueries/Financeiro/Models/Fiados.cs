/*
 * Plain data holder for a current-account customer whose Situacao and Porcentagem are derived on
 * each read from the balance and credit limit.
 */
using CALVONO.Common;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class Fiados
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string FonePrincipal { get; set; }
        public decimal LimiteCreditoContaCorrente { get; set; }
        public decimal SaldoAtualContaCorrente { get; set; }
        /// <summary>
        /// Any positive balance gives Devedor; zero or negative gives OK.
        /// </summary>
        public string Situacao
        {
            get
            {
                if (this.SaldoAtualContaCorrente > 0)
                {
                    return "Devedor";
                }
                else
                {
                    return "OK";
                }
            }
        }

        public decimal Porcentagem
        {
            get
            {
                // A zero or negative limit returns 0 and avoids dividing by zero; example: balance
                // 150 on limit 200 gives 75, and a null helper result also becomes 0.
                if (this.LimiteCreditoContaCorrente > 0)
                {
                    var result = this.SaldoAtualContaCorrente * 100 / this.LimiteCreditoContaCorrente;
                    var res = Helper.ToDecimalRound(result, 2);
                    return res.GetValueOrDefault();

                }
                return 0;
            }
        }
    }
}
