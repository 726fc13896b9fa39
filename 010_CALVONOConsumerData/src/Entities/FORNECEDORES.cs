/*
 * Maps a supplier row of the Firebird FORNECEDORES table, with its name, contact, address and
 * document fields and the accounts-payable entries in CONTASPAGAR. Two computed properties give
 * the CNPJ or CPF document without formatting, in different ways. CnpjOuCpfSomenteNumeros
 * delegates to Helper.RetornaNumerosApenas. CnpjOuCpfSemMascara removes only the mask characters.
 * The constructor starts CONTASPAGAR as an empty set.
 */
using CALVONO.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [MetadataType(typeof(FORNECEDORES))]
    [Table("Firebird.FORNECEDORES")]
    public class FORNECEDORES
    {
        [NotMapped]
        public string CnpjOuCpfSomenteNumeros
        {
            get
            {
                return Helper.RetornaNumerosApenas(CNPJOUCPF);
            }
        }

        public string CnpjOuCpfSemMascara
        {
            get
            {
                // Only ".", "-" and "/" are removed before the trim, so any other character in the
                // value is kept. For example, "12.345.678/0001-90" becomes "12345678000190".
                return Helper.ToStringOrEmptyString(CNPJOUCPF).Replace(".", "").Replace("-", "").Replace("/", "").Trim();
            }
        }

        public FORNECEDORES()
        {
            // Starts empty, so payables can be added to a new supplier without checking for null.
            this.CONTASPAGAR = new HashSet<CONTASPAGAR>();
        }

        [Key]
        public int CODIGO { get; set; }
        [StringLength(80)]
        public string NOME { get; set; }
        [StringLength(80)]
        public string RAZAOSOCIAL { get; set; }
        [StringLength(15)]
        public string FONEPRINCIPAL { get; set; }
        [StringLength(15)]
        public string FONESECUNDARIO { get; set; }
        [StringLength(255)]
        public string ENDERECO { get; set; }
        [StringLength(60)]
        public string NUMERO { get; set; }
        [StringLength(60)]
        public string COMPLEMENTO { get; set; }
        [StringLength(60)]
        public string BAIRRO { get; set; }
        [StringLength(60)]
        public string CIDADE { get; set; }
        /// <summary>
        /// Nine characters fit a masked CEP such as "12345-678".
        /// </summary>
        [StringLength(9)]
        public string CEP { get; set; }
        [StringLength(2)]
        public string UF { get; set; }
        [StringLength(80)]
        public string EMAIL { get; set; }
        /// <summary>
        /// Eighteen characters fit a fully masked CNPJ such as "12.345.678/0001-90".
        /// </summary>
        [StringLength(18)]
        public string CNPJOUCPF { get; set; }
        [StringLength(20)]
        public string RGOUIE { get; set; }
        /// <summary>
        /// The column type is date, so any time of day on the value is not kept in the column.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? DATADELETE { get; set; }
        public short? VERSAOREG { get; set; }
        public short? VERSAOSINC { get; set; }

        public virtual ICollection<CONTASPAGAR> CONTASPAGAR { get; set; }
    }
}
