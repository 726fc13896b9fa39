using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoDto
    {
        public DateTime AbertoEm { get; set; }
        public int Codigo { get; set; }
        public int? CodigoContatoCliente { get; set; }
        public int? CodigoContatoFiado { get; set; }
        public int CodigoGrupoEntrega { get; set; }
        public DeliveryDto DeliveryDto { get; set; }
        public bool EmFechamento { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        public DateTime? FechadoEm { get; set; }
        public string MaquinaIdFull { get; set; }
        public string NomeCliente { get; set; }
        public short? NumeroMesa { get; set; }
        public string Observacao { get; set; }
        public PedidoOrigens OrigemEnum { get; set; }
        public decimal? PercentualTaxaServico { get; set; }
        public bool PossuiNotaEmitida { get; set; }
        public int QuantidadePessoas { get; set; }
        public bool SolicitouImpressao { get; set; }
        public string Tag { get; set; }
        public PedidosTipo TipoEnum { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorDescontoIcmsDeson { get; set; }
        public decimal? ValorServico { get; set; }
        public decimal? ValorTotalItens { get; set; }
        public short VersaoRegistro { get; set; }
        public short VersaoSincronizada { get; set; }
    }
}
