/*
 * Holds item calculation options: a calculate flag, an optional start time for inserted items and
 * a calculation type.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class CalculoItensParam
    {
        public bool Calcular { get; set; }
        public DateTime? InseridosPartirDe { get; set; }
        public TiposCalculoItem TipoCalculo { get; set; }
    }
}
