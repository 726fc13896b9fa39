/*
 * Customer code, missing amount and optional user for a credit-account posting.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    public class LancamentoParam
    {
        public int CodigoCliente { get; set; }

        public decimal ValorFaltante { get; set; }

        public int? CodigoUsuario { get; set; }
    }
}
