using System;

namespace Consumer.Services.PedidoOnline
{
    public partial class PedidoOnlineService
    {
        /// <summary>Data prevista do hub para as colunas de data do pedido; sem data (ou data vazia) fica null.</summary>
        private static DateTime? GetDateNullable(DateTime? data)
        {
            return data.HasValue && data.Value != DateTime.MinValue ? data : null;
        }
    }
}
