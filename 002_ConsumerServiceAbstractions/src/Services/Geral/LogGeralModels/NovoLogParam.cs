using System;

namespace Consumer.ServiceAbstractions.Services.Geral.LogGeralModels
{
    /// <summary>
    /// New general audit log entry; Momento falls back to the server time when not given.
    /// </summary>
    public class NovoLogParam
    {
        public string Origem { get; set; }
        public int CodigoOrigem { get; set; }
        public string Descricao { get; set; }
        public int? CodigoUsuario { get; set; }
        public DateTime? Momento { get; set; }
    }
}
