using System;
using System.Collections.Generic;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Options of a delivery status update; without it the update saves and queues its message.
    /// </summary>
    public class AtualizarStatusDeliveryParametros
    {
        public bool ExecutarSaveChanges { get; set; }
        public bool InsereMensagemFila { get; set; }
        public Func<bool> ConfirmarAlteracaoGrupo { get; set; }
    }
}
