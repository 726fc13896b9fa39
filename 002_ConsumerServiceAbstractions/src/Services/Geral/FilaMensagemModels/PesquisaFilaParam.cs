/*
 * Queue search criteria with the same members and types as FiltroTipoMensagem, so either maps onto
 * the other by name.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    public class PesquisaFilaParam
    {
        public TiposExpiracao Expiracao { get; set; }
        public string[] Filas { get; set; }
        public Intervalo<DateTime?> Periodo { get; set; }
        public string Tag { get; set; }
    }
}
