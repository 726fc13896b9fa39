using System;

namespace MeldaNia.Dto
{
    /// <summary>
    /// A payment method (with card brand) the online menu accepts; a deleted one has DataDelete set.
    /// </summary>
    public class MdMetodoPagamentoDto
    {
        public string FormaPagtoBandeiraDescricao { get; set; }
        public DateTime? DataDelete { get; set; }
    }
}
