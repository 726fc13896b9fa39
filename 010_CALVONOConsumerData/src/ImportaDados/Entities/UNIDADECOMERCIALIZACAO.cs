/*
 * Entity for the UNIDADECOMERCIALIZACAO table, with a short integer key, a SIGLA of up to 5
 * characters and a DESCRICAO of up to 255.
 */
namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.UNIDADECOMERCIALIZACAO")]
    public class UNIDADECOMERCIALIZACAO
    {
        [Key]
        public short CODIGO { get; set; }

        [StringLength(5)]
        public string SIGLA { get; set; }

        [StringLength(255)]
        public string DESCRICAO { get; set; }
    }
}
