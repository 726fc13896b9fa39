using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Each row covers the inclusive range NUMEROINICIAL to NUMEROFINAL within one SERIE; a single
    /// voided number has both ends equal.
    /// </summary>
    [Table("Firebird.NFCEINUTILIZADA")]
    public class NFCEINUTILIZADA
    {
        public NFCEINUTILIZADA()
        {

        }

        /// <summary>
        /// Primary key is 64-bit here, unlike the int key on the station settings.
        /// </summary>
        [Key]
        // The primary key
        public long CODIGO { get; set; }

        // Summary:
        //     Data/Hora de Inutilização no Formato Local
        public DateTime DATAHORALOCAL { get; set; }

        // Summary:
        //     Número de Série da NFC-e
        public int SERIE { get; set; }

        // Summary:
        //     Número Inicial da NFC-e
        public int NUMEROINICIAL { get; set; }

        // Summary:
        //     Número Final da NFC-e
        public int NUMEROFINAL { get; set; }

        // Summary:
        //     Justificativa da Inutilização da NFC-e
        [Required]
        [StringLength(255)]
        public string JUSTIFICATIVA { get; set; }

        // Summary:
        //     Retorno do Protocolo de Inutilização de NFC-e na Receita
        public long? PROTOCOLO { get; set; }
    }
}
