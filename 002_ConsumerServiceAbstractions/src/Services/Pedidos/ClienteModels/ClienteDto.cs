/*
 * Customer record used for editing. It puts StringLength limits on its text fields and holds a
 * document type from the fiscal library and two boolean flags, one for blocking sales over the
 * limit and one for archiving credit.
 */
using System.ComponentModel.DataAnnotations;
using CALVONO.Common.Fiscal;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels
{
    public class ClienteDto
    {
        [Key]
        public int Codigo { get; set; }

        [StringLength(80)]
        public string Nome { get; set; }

        [StringLength(15)]
        public string Telefone { get; set; }

        [StringLength(15)]
        public string TelefoneCelular { get; set; }

        [StringLength(15)]
        public string TelefoneRecado { get; set; }

        [StringLength(80)]
        public string Email { get; set; }

        [StringLength(20)]
        public string Documento { get; set; }

        [StringLength(255)]
        public string WhatsAppId { get; set; }

        public TiposDocumentoDestinatario TipoDocumento { get; set; }

        /// <summary>
        /// Boolean here, while ClienteModel keeps the matching flags as strings.
        /// </summary>
        public bool BloquearVendaLimite { get; set; }

        public bool FiadoArquivado { get; set; }
    }
}
