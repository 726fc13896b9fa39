/*
 * Holds a full order record: the PedidoBase fields plus codes, delivery data, fiscal and print
 * flags, money values and two record versions. Like PedidoMobileModel, it implements
 * IPedidoMinimo, so code written against that interface can take either type.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoDto : PedidoBase, IPedidoMinimo
    {
        public int Codigo { get; set; }
        public int? Numero { get; set; }
        public int? CodigoUsuarioCriador { get; set; }
        public int? CodigoColaborador { get; set; }
        public int? CodigoContatoCliente { get; set; }
        public int? CodigoContatoFiado { get; set; }
        public int CodigoGrupoEntrega { get; set; }
        /// <summary>
        /// DeliveryDto is null unless filled.
        /// </summary>
        public DeliveryDto DeliveryDto { get; set; }
        public string MaquinaIdFull { get; set; }
        public string NomeCliente { get; set; }
        public short? NumeroMesa { get; set; }
        public decimal? PercentualTaxaServico { get; set; }
        public bool PossuiNotaEmitida { get; set; }
        public bool SolicitouImpressao { get; set; }
        public string Tag { get; set; }
        /// <summary>The order's password number, printed instead of the code when set.</summary>
        public int? Senha { get; set; }
        /// <summary>
        /// ValorEntrega and ValorIva are plain decimals, 0 when unset, while the other money values
        /// are nullable, so only those others can tell "not set" apart from zero.
        /// </summary>
        public decimal ValorEntrega { get; set; }
        public decimal ValorIva { get; set; }
        public decimal? ValorTotal { get; set; }
        public decimal? ValorDesconto { get; set; }
        public decimal? ValorDescontoIcmsDeson { get; set; }
        public decimal? ValorServico { get; set; }
        public decimal? ValorTotalItens { get; set; }
        public short VersaoRegistro { get; set; }
        public short VersaoSincronizada { get; set; }
    }
}
