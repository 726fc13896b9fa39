/*
 * Holds a cash register session code with its opening time and a nullable closing time.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class CaixaPedidoModel
    {
        public int Codigo { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
    }
}
