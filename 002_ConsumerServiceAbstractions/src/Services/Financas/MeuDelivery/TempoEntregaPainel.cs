/*
 * Panel with four average times as ints and three dictionaries keyed by string. Each dictionary
 * starts empty, so adding entries needs no null check.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class TempoEntregaPainel
    {
        public Int32 TempoMedioAtePreparo { get; set; }
        public Int32 TempoMedioPreparo { get; set; }
        public Int32 TempoMedioEntrega { get; set; }
        public Int32 TempoMedioTotal { get; set; }
        /// <summary>
        /// These dictionaries use the default string comparer, so keys that differ only in letter
        /// case are stored as separate entries.
        /// </summary>
        public Dictionary<String, EntregadorInfo> PedidosPorEntregador { get; set; } = new Dictionary<String, EntregadorInfo>();
        public Dictionary<String, ModalidadeInfo> PedidosPorModalidade { get; set; } = new Dictionary<String, ModalidadeInfo>();
        public Dictionary<String, RegiaoInfo> PedidosPorRegiao { get; set; } = new Dictionary<String, RegiaoInfo>();
    }
}
