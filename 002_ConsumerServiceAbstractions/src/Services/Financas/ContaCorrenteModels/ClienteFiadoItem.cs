
/*
 * Summary row for a customer with a credit account: phone, credit limit, current balance, an
 * integer Porcentagem, and text fields for archiving and situation.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    public class ClienteFiadoItem
    {
        public int Codigo { get; set; }

        public string Nome { get; set; }

        public string FonePrincipal { get; set; }

        public decimal LimiteCreditoContaCorrente { get; set; }

        public decimal SaldoAtualContaCorrente { get; set; }

        /// <summary>
        /// Held as a string here, while ClienteDto holds a bool FiadoArquivado.
        /// </summary>
        public string ArquivarFiado { get; set; }

        public int Porcentagem { get; set; }

        public string Situacao { get; set; }

        public string NomeInfo { get; set; }
    }
}
