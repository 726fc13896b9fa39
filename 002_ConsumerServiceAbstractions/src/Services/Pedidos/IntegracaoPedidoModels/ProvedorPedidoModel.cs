/*
 * Base for order-integration models: the origin provider, a pending flag, raw and original JSON, a
 * coupon, a scheduled time, a first-order flag and a list of dated occurrences. Every constructor
 * creates ProvedorOrigem, so it is never null right after construction; two of the constructors
 * also set its Codigo.
 */
using System;
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels
{
    public class ProvedorPedidoModel
    {
        public ProvedorOrigemModel ProvedorOrigem { get; set; }

        public bool PossuiPendencia { get; set; }

        public string Json { get; set; }

        public string JsonOriginal { get; set; }

        public string Cupom { get; set; }

        /// <summary>
        /// Starts as an empty list, so occurrences can be added without a null check.
        /// </summary>
        public List<Ocorrencia> Ocorrencias { get; set; } = new List<Ocorrencia>();

        public DateTime? AgendadoPara { get; set; }

        public bool PrimeiroPedido { get; set; }

        public ProvedorPedidoModel()
        {
            ProvedorOrigem = new ProvedorOrigemModel();
        }
        
        public ProvedorPedidoModel(short codigoProvedorOrigem)
        {
            ProvedorOrigem = new ProvedorOrigemModel();
            ProvedorOrigem.Codigo = codigoProvedorOrigem;
        }

        public ProvedorPedidoModel(ProvedoresOrigem origem)
        {
            ProvedorOrigem = new ProvedorOrigemModel();
            // The enum value is cast to short, so this constructor sets the same Codigo as the
            // short overload given that value.
            ProvedorOrigem.Codigo = ((short) origem);
        }
    }

    public class Ocorrencia
    {
        public DateTime Data { get; set; }

        public string Descricao { get; set; }
    }
}
