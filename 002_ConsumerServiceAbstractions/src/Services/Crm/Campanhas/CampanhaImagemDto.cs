using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    /// <summary>
    /// Header image of a campaign (one per campaign) and the reference of its last media upload.
    /// </summary>
    public class CampanhaImagemDto
    {
        public int CodigoCampanha { get; set; }
        public byte[] Conteudo { get; set; }
        public string NomeArquivo { get; set; }
        public string TipoConteudo { get; set; }
        public string MediaId { get; set; }
        public DateTime? MediaEnviadaEm { get; set; }
    }
}
