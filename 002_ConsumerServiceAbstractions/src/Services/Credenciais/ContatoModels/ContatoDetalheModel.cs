using System;

namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    /// <summary>A contact in full, as the edit screen loads it and saves it back.</summary>
    public class ContatoDetalheModel : ContatoDto
    {
        public DateTime? DataInsert { get; set; }
        public DateTime? DataDelete { get; set; }
    }
}
