/*
 * Maps a Firebird.CAIXAOPERACAO row linked to one CAIXA, one FORMASPAGAMENTO and, optionally, one
 * CONTASPAGAR. CaixaOperacaoMetadata is attached through MetadataType as an extra source of
 * attributes. The unmapped DescricaoOperacao turns the one-letter TIPO code into a display label.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CAIXAOPERACAO")]
    [MetadataType(typeof(CaixaOperacaoMetadata))]
    public class CAIXAOPERACAO
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCAIXA { get; set; }
        public int CODIGOFORMAPAGAMENTO { get; set; }
        public System.DateTime DATAOPERACAO { get; set; }
        /// <summary>
        /// Both amounts are nullable, and the class does not require either one to be set.
        /// </summary>
        public Nullable<decimal> VALORENTRADA { get; set; }
        public Nullable<decimal> VALORSAIDA { get; set; }
        [Required]
        [StringLength(1)]
        public string TIPO { get; set; }
        [StringLength(200)]
        public string OBSERVACAO { get; set; }
        public Nullable<int> CODIGOCONTASPAGAR { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }

        public virtual CAIXA CAIXA { get; set; }
        public virtual CONTASPAGAR CONTASPAGAR { get; set; }
        public virtual FORMASPAGAMENTO FORMASPAGAMENTO { get; set; }

        /// <summary>
        /// NotMapped keeps this computed label out of the table, so it is not a column and cannot
        /// be used inside a database query.
        /// </summary>
        [NotMapped]
        public string DescricaoOperacao
        {
            get
            {
                // The match is exact and case-sensitive: "S" gives the sangria label, while "s",
                // any unlisted letter or a null TIPO falls to default and yields an empty string.
                switch (this.TIPO)
                {
                    case "S":
                        return "Saída - Sangria";
                    case "A":
                        return "Entrada - Acréscimo";
                    case "E":
                        return "Saída - Exclusão/Estorno";
                    case "D":
                        return "Saída - Despesa";
                    default:
                        return "";
                }
            }
        }
    }
}
