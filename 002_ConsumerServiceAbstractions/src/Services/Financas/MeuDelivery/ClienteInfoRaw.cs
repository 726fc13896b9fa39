/*
 * Nullable mirror of ClienteInfo for data that may lack values. ToClienteInfo converts it into the
 * non-nullable form.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class ClienteInfoRaw
    {
        public Int32? CodigoContato { get; set; }
        public String Nome { get; set; }
        public DateTime? Cadastro { get; set; }
        public Decimal? ValorTotal { get; set; }
        public Int32? Quantidade { get; set; }
        public Decimal? TicketMedio { get; set; }
        public DateTime? UltimaCompra { get; set; }

        /// <summary>
        /// Null numbers become 0, a null Nome becomes an empty string, and a null Cadastro becomes
        /// DateTime.MinValue. UltimaCompra stays nullable. Example: a row with only Nome set yields
        /// CodigoContato 0, ValorTotal 0 and Quantidade 0.
        /// </summary>
        public ClienteInfo ToClienteInfo()
        {
            return new ClienteInfo
            {
                CodigoContato = CodigoContato ?? 0,
                Nome = Nome ?? String.Empty,
                Cadastro = Cadastro ?? DateTime.MinValue,
                ValorTotal = ValorTotal ?? 0,
                Quantidade = Quantidade ?? 0,
                TicketMedio = TicketMedio ?? 0,
                UltimaCompra = UltimaCompra
            };
        }


    }
}
