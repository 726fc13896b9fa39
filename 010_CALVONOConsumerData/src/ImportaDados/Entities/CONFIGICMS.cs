/*
 * EF entity for Firebird.CONFIGICMS: one flat row of mostly numeric columns keyed by an Int16
 * CODIGO, the same type as PRODUTOS.CONFIGICMS. Only NOME and SITUACAOTRIBUTARIA are Required.
 * Most rate and value columns are nullable decimals, so null stays distinct from 0 after a save.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.CONFIGICMS")]
    public partial class CONFIGICMS
    {
        public CONFIGICMS()
        {
        }

        /// <summary>
        /// Being Int16, the key cannot go above 32767.
        /// </summary>
        [Key]
        public Int16 CODIGO { get; set; }

        [NotMapped]
        public Int16 CODIGO_original { get; set; }

        /// <summary>
        /// Nullable, so a row can exist without a CODIGOPRODUTO. Its _original copy is nullable to
        /// match.
        /// </summary>
        public Int32? CODIGOPRODUTO { get; set; }

        [NotMapped]
        public Int32? CODIGOPRODUTO_original { get; set; }

        [StringLength(255)]
        [Required]
        public String NOME { get; set; }

        /// <summary>
        /// CFOP and ORIGEMMERCADORIA are non-nullable here and become 0 when unset. In PRODUTOS
        /// they are nullable Int16, so copying a value from PRODUTOS needs a null check.
        /// </summary>
        public Int16 CFOP { get; set; }

        public Int16 ORIGEMMERCADORIA { get; set; }

        /// <summary>
        /// PRODUTOS also caps SITUACAOTRIBUTARIA at 3 characters, but only here is it Required, so
        /// an empty value fails validation.
        /// </summary>
        [StringLength(3)]
        [Required]
        public String SITUACAOTRIBUTARIA { get; set; }

        public Int16? CODIGOMODALIDADEBCICMS { get; set; }

        public Decimal? PERCENTUALREDUCAOBCICMS { get; set; }

        public Decimal? ALIQUOTAICMS { get; set; }

        public Decimal? PERCFCP { get; set; }

        public Int16? CODIGOMODALIDADEBCICMSST { get; set; }

        public Decimal? PERCMVAST { get; set; }

        public Decimal? PERCREDUBCICMSST { get; set; }

        public Decimal? ALIQUOTAICMSST { get; set; }

        public Decimal? PERCFCPST { get; set; }

        public Decimal? VALBCICMSSTRET { get; set; }

        public Decimal? ALIQUOTASUPCONSUMIDOR { get; set; }

        public Decimal? VALICMSPROPRIOSUB { get; set; }

        public Decimal? VALICMSSTRET { get; set; }

        public Decimal? VALBCFCPSTRET { get; set; }

        public Decimal? PERCFCPSTRET { get; set; }

        public Decimal? VALFCPSTRET { get; set; }

        public Int16? CODIGOMOTIVOICMSDESNONERADO { get; set; }

        public Decimal? PERCICMSDESON { get; set; }

        /// <summary>
        /// A non-nullable Int16 among nullable neighbours, so it is written as 0 when not set.
        /// </summary>
        public Int16 ICMSDESONDIMINUIVALORNF { get; set; }

        public Decimal? PERCCREDITOSN { get; set; }

        public Decimal? PERCREDUBCEFET { get; set; }

        public Decimal? PERCICMSEFET { get; set; }

        /// <summary>
        /// These string columns carry no StringLength, so EF validation puts no length limit on
        /// them. The same-named columns in PRODUTOS are limited to 2 or 1 characters.
        /// </summary>
        public String SITUACAOTRIBUTARIAPIS { get; set; }

        public String SITUACAOTRIBUTARIACOFINS { get; set; }

        public String TIPOALIQUOTAPIS { get; set; }

        public String TIPOALIQUOTACOFINS { get; set; }

        public Decimal? ALIQUOTAPIS { get; set; }

        public Decimal? ALIQUOTACOFINS { get; set; }

        public String SITUACAOTRIBUTARIAIS { get; set; }

        public String CLASSIFICACAOTRIBIS { get; set; }

        public Decimal? ALIQUOTAIS { get; set; }

        public Decimal? ALIQUOTAESPECIS { get; set; }

        public String UNIDADETRIBUTAVELIS { get; set; }

        public String SITUACAOTRIBUTARIAIBSCBS { get; set; }

        public String CLASSIFICACAOTRIBIBSCBS { get; set; }

        public Decimal? ALIQUOTAIBSUF { get; set; }

        public Decimal? PERCREDALIQIBSUF { get; set; }

        public Decimal? ALIQEFETIBSUF { get; set; }

        public Decimal? ALIQUOTAIBSMUN { get; set; }

        public Decimal? PERCREDALIQIBSMUN { get; set; }

        public Decimal? ALIQEFETIBSMUN { get; set; }

        public Decimal? ALIQUOTACBS { get; set; }

        public Decimal? PERCREDALIQCBS { get; set; }

        public Decimal? ALIQEFETCBS { get; set; }
    }
}
