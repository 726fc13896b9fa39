using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Phone call log: the calling contact (CONTATOS) and the user who took the call (CONTATOS1).
    /// </summary>
    [Table("Firebird.HISTORICOCHAMADAS")]
    public class HISTORICOCHAMADAS
    {
        [Key]
        public int CODIGO { get; set; }
        public Nullable<int> CODIGOCONTATO { get; set; }
        [StringLength(20)]
        public string NUMERO { get; set; }
        [StringLength(80)]
        public string DESCRICAO { get; set; }
        public int CODIGOUSUARIO { get; set; }
        public System.DateTime DATACADASTRO { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }
        public virtual CONTATOS CONTATOS1 { get; set; }
    }
}
