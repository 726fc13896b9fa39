/*
 * Menu group of an item for catalogue sync, either a plain group or a combo as Tipo says: identity
 * GUIDs, external id, texts, answer and item count limits, required flag and order.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ItemGroupSyncInfo
    {
        public TipoGrupoCardapio Tipo { get; set; }
        public Guid Guid { get; set; }
        public int ExternalId { get; set; }
        public Guid ItemGuid { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        /// <summary>
        /// Each limit is nullable, so any of them may be absent.
        /// </summary>
        public short? QtdRespostaMin { get; set; }
        public short? QtdRespostaMax { get; set; }
        public decimal? QtdItensMin { get; set; }
        public decimal? QtdItensMax { get; set; }
        public bool Obrigatorio { get; set; }
        public short? Ordem { get; set; }

        /// <summary>Shallow copy, so each item can take its own values from a shared base.</summary>
        public ItemGroupSyncInfo Clone() => (ItemGroupSyncInfo)MemberwiseClone();
    }
}
