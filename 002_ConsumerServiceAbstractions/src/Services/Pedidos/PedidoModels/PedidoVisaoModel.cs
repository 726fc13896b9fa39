using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoVisaoModel
    {
        public string CardapioDigitalSenha { get; set; }
        public bool Editavel { get; set; }
        public bool EmFechamento { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        public DateTime? FechadoEm { get; set; }
        public int? Numero { get; set; }
        public PedidoOrigens OrigemEnum { get; set; }
        public bool OrigemIntegracao { get; set; }
        public int QuantidadePessoas { get; set; }
        public PedidoSituacoes SituacaoEnum { get; set; }
        public PedidosTipo TipoEnum { get; set; }
    }
}
