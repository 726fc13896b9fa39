/*
 * Filter for cash-session history: a user code, an optional date range and a Limite value.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels
{
    public class CaixaHistoricoFiltroParam
    {
        public int CodigoUsuario { get; set; }
        public DateTime? DataInicio { get; set; }
        public DateTime? DataFim { get; set; }
        public int Limite { get; set; }
    }
}
