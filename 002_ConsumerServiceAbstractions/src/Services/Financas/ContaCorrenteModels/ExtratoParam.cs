/*
 * Filter for a customer's account statement: the customer code, an optional date range and a Limit
 * value.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    public class ExtratoParam
    {
        public int CodigoCliente { get; set; }

        public DateTime? DataInicio { get; set; }

        public DateTime? DataFim { get; set; }

        public int Limit { get; set; }
    }
}
