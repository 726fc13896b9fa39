using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Image sent with a CRM campaign, one per campaign. MEDIAID is the id the messaging channel
    /// gave the uploaded file, and MEDIAENVIADAEM the moment of that upload.
    /// </summary>
    [Table("Firebird.CRMCAMPANHAIMAGEM")]
    public class CRMCAMPANHAIMAGEM
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCRMCAMPANHA { get; set; }
        public byte[] IMAGEM { get; set; }
        [StringLength(255)]
        public string NOMEARQUIVO { get; set; }
        [StringLength(255)]
        public string TIPOCONTEUDO { get; set; }
        [StringLength(255)]
        public string MEDIAID { get; set; }
        public Nullable<DateTime> MEDIAENVIADAEM { get; set; }
    }
}
