/*
 * Ranking with ClientesNovos held as a decimal and a TopClientes list that starts empty, so it is
 * not null after construction.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class RankingClientesPainel
    {
        public Decimal ClientesNovos { get; set; }
        public List<ClienteInfo> TopClientes { get; set; } = new List<ClienteInfo>();
    }
}
