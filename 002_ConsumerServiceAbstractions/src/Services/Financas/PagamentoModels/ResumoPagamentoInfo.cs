/*
 * Payment totals for an order; QuantidadePessoas is nullable, so a missing head count differs from
 * zero.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class ResumoPagamentoInfo
    {
        public int? QuantidadePessoas { get; set; }
        public decimal ValorPago { get; set; }
        public decimal ValorRestantePagar { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
