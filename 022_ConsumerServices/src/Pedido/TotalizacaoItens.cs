using System;
using System.Collections.Generic;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Item totals of an order, split by what takes the service fee and by tip items.
    /// </summary>
    public class TotalizacaoItens
    {
        public decimal ValorBaseCalculoServico { get; set; }
        public decimal ValorBaseCalculoServicoDescIcmsDesonNF { get; set; }
        public decimal ValorTotalItensGorjeta { get; set; }
        public decimal ValorTotalItensNaoGorjeta { get; set; }
        public decimal ValorTotalItensNaoGorjetaDescIcmsDesonNF { get; set; }
        public decimal ValorTotalItensIncuindoGorjeta { get; set; }
        public decimal ValorTotalIcmsDeson { get; set; }
    }
}
