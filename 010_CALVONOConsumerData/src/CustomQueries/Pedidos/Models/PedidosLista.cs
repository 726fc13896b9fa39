/*
 * Order list row whose loaded fields feed computed, read-only properties: final value, elapsed
 * time and its text, a type derived from Numero, and a status derived from the fiado contact and
 * the closing date. Nothing is cached, so each read recomputes the value from the current fields
 * and, for open orders, from the current clock.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class PedidosLista
    {
        public int Codigo { get; set; }
        public int Numero { get; set; }
        public int? CodigoContatoFiado { get; set; }
        public decimal? QtdItens { get; set; }
        public string NomeCliente { get; set; }
        public string NomeColaborador { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
        public DateTime? DataDelete { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal? ValorTotalItens { get; set; }
        public decimal? TotalServico { get; set; }
        public decimal? TotalDesconto { get; set; }

        /// <summary>
        /// Missing amounts count as zero. For example, delivery 5, items 40, service 4 and discount
        /// 3 give 5 + 40 + 4 - 3 = 46.
        /// </summary>
        public decimal ValorFinal
        {
            get
            {
                return (this.ValorEntrega ?? 0) +
                       (this.ValorTotalItens ?? 0) +
                       (this.TotalServico ?? 0) -
                       (this.TotalDesconto ?? 0);
            }
        }

        /// <summary>
        /// An open order is measured against DateTime.Now, so its value grows on every read.
        /// </summary>
        public TimeSpan Duracao
        {
            get { return (DataFechamento ?? DateTime.Now) - DataAbertura; }
        }
        /// <summary>
        /// Picks the largest unit that fits. For example, 45 seconds gives "45s" and 90 minutes
        /// gives "1h 30m 0s". The h, m and s specifiers print components, not totals, which is why
        /// days get their own branch.
        /// </summary>
        public string DuracaoText
        {
            get
            {
                if (this.Duracao < TimeSpan.FromMinutes(1))
                {
                    return this.Duracao.ToString(@"s's'");
                }
                if (this.Duracao < TimeSpan.FromHours(1))
                {
                    return this.Duracao.ToString(@"m'm 's's'");
                }
                if (this.Duracao < TimeSpan.FromDays(1))
                {
                    return this.Duracao.ToString(@"h'h 'm'm 's's'");
                }

                return this.Duracao.ToString(@"d'd 'h'h 'm'm 's's'");

            }
        }


        /// <summary>
        /// Same mapping as the CASE on NUMERO in the timeline query: -2, -1 and 0 are special, and
        /// every other number is Mesa/Comanda.
        /// </summary>
        public string Tipo
        {
            get
            {
                switch (this.Numero)
                {
                    case -2:
                        return "Caixa";
                    case -1:
                        return "Balcão";
                    case 0:
                        return "Delivery";
                    default:
                        return "Mesa/Comanda";
                }
            }
        }

        /// <summary>
        /// The fiado check comes first, so an order with a fiado contact reads Finalizado Fiado
        /// even without a closing date. DataDelete is not considered.
        /// </summary>
        public string Status
        {
            get
            {
                if (CodigoContatoFiado != null)
                    return "Finalizado Fiado";
                else if (DataFechamento != null)
                    return "Finalizado Pago";
                else
                    return "Em Aberto";
            }
        }

    }
}
