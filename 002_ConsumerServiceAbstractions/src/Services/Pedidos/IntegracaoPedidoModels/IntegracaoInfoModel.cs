/*
 * Integration state of one order on top of ProvedorPedidoModel: ids, origin, flags, and the items
 * that failed to integrate. Each failed item is an ItemNaoIntegradoModel.
 */
using System;
using System.Collections.Generic;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels
{
    public class IntegracaoInfoModel: ProvedorPedidoModel
    {
        public int OrderId { get; set; }
        public string DisplayId { get; set; }
        public PedidoOrigens Origem { get; set; }
        public bool Cancelado { get; set; }
        public bool PermiteEntrega { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until set, unlike the inherited Ocorrencias list.
        /// </summary>
        public List<ItemNaoIntegradoModel> ItensNaoIntegrados { get; set; }
        public bool EmDisputa { get; set; }
        public bool IsMarketplace { get; set; }
    }


    public class ItemNaoIntegradoModel
    {
        public int Id { get; set; }
        public int OrderIntegrationId { get; set; }
        public string Nome { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Preco { get; set; }
        public bool Revisado { get; set; }
        public DateTime? DataUpdate { get; set; }
        public string Observacao { get; set; }
    }
}
