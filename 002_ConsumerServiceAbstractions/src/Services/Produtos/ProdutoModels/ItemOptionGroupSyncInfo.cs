/*
 * One option inside a menu group for sync, linked to the group and the item by GUID, with customer
 * and merchant answer texts, quantity limits and step, prices and quantity.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ItemOptionGroupSyncInfo
    {
        public Guid Guid { get; set; }
        public int ExternalId { get; set; }
        public Guid ItemGroupGuid { get; set; }
        public Guid ItemGuid { get; set; }
        public string Descricao { get; set; }
        public string RespostaCliente { get; set; }
        public string RespostaMerchant { get; set; }
        /// <summary>
        /// Every numeric field from here down is nullable.
        /// </summary>
        public decimal? MinQty { get; set; }
        public decimal? MaxQty { get; set; }
        public decimal? MultiploDe { get; set; }
        public decimal? PrecoPromo { get; set; }
        public decimal? Preco { get; set; }
        public decimal? Quantidade { get; set; }
    }
}
