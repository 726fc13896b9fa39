using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Online catalog settings: the publication version in use (see VersoesPublicacaoMeldaNia) and,
    /// once incremental publication has started, when it started.
    /// </summary>
    public class CatalogoOnlineConfig
    {
        public int VersaoPublicacao { get; set; }
        public DateTime? InicioPublicacaoIncrementalEm { get; set; }
    }
}
