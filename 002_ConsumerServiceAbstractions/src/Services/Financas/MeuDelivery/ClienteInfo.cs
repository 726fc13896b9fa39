using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    /// <summary>
    /// One customer in the ranking. Cadastro is not nullable, so a missing date has to be filled in
    /// by whoever builds the object.
    /// </summary>
    public class ClienteInfo
    {
        public Int32 CodigoContato { get; set; }
        public String Nome { get; set; }
        public DateTime Cadastro { get; set; }

        /// <summary>
        /// Total em compras no periodo
        /// </summary>
        public Decimal ValorTotal { get; set; }
        
        /// <summary>
        /// Quantidade de compras
        /// </summary>
        public Int32 Quantidade { get; set; }

        /// <summary>
        /// Average ticket is stored as given; this class does not compute it from ValorTotal and
        /// Quantidade.
        /// </summary>
        public Decimal TicketMedio { get; set; }

        /// <summary>
        /// Stays null when the customer has no recorded purchase.
        /// </summary>
        public DateTime? UltimaCompra { get; set; }
    }
}
