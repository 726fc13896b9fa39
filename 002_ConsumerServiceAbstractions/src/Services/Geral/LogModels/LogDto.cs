using System;

namespace Consumer.ServiceAbstractions.Services.Geral.LogModels
{
    /// <summary>A row of LOG, copied to and from the entity by name.</summary>
    public class LogDto
    {
        public int Codigo { get; set; }
        public int? CodigoPedido { get; set; }
        public int? CodigoItemPedido { get; set; }
        public int CodigoUsuarioLogin { get; set; }
        public int CodigoUsuarioAdmin { get; set; }
        public string Motivo { get; set; }
        public DateTime? DataHoraOperacao { get; set; }
    }
}
