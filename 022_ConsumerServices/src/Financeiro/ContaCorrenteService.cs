using System.Linq;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Financeiro
{
    /// <summary>
    /// Legacy tab (fiado) lookups over the shared context.
    /// </summary>
    public class ContaCorrenteService : ServiceContext
    {
        public ContaCorrenteService() { }

        public ContaCorrenteService(ConsumerContext context) : base(null, context) { }

        /// <summary>
        /// Net tab amount charged for the order: credits minus debits (a charge of 120.00 and its
        /// reversal give 0).
        /// </summary>
        public decimal RetornarTotalFiadoPorPedido(int codigoPedido)
        {
            var lancamentos = Db.CONTACORRENTE.Where(r => r.CODIGOPEDIDO == codigoPedido);
            var credito = lancamentos.Sum(r => r.CREDITO) ?? 0;
            var debito = lancamentos.Sum(r => r.DEBITO) ?? 0;

            return credito - System.Math.Abs(debito);
        }
    }
}
