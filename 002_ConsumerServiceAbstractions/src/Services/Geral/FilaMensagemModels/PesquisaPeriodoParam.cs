/*
 * Wraps a list of FiltroTipoMensagem; the list starts null, not empty.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    public class PesquisaPeriodoParam
    {
        public List<FiltroTipoMensagem> Filtros { get; set; }
    }
}
