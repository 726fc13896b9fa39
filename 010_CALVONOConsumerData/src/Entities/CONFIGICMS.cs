/*
 * Maps one row of the Firebird.CONFIGICMS table to an entity that holds a required name and
 * situation code, CFOP and origin codes, and a long run of optional rates, base reductions and
 * amounts. Validation rules sit in data annotations. CODIGO is the key, Required and StringLength
 * bound the text codes, and Range keeps percentages within 0 to 100 and amounts non-negative.
 * Virtual navigation properties link the row to lookup entities and to products. The constructor
 * gives PRODUTOS an empty set, so a new instance can take products straight away.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.CONFIGICMS")]
    public partial class CONFIGICMS
    {
        /// <summary>
        /// Without this line, the PRODUTOS property of an instance built with new is null, and
        /// calling Add on it throws. Because it is a HashSet, adding an item that is already
        /// present, judged by the element type's equality, leaves the set unchanged.
        /// </summary>
        public CONFIGICMS()
        {
            this.PRODUTOS = new HashSet<PRODUTOS>();
        }

        /// <summary>
        /// CODIGO is a short, so codes can only run from -32768 to 32767. The SuppressMessage
        /// attributes on this member and the others only silence a code-analysis rule; they change
        /// neither mapping nor validation.
        /// </summary>
        [Key]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public short CODIGO { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only names because AllowEmptyStrings is left
        /// false. StringLength caps the name at 255 characters, so a 256-character name fails
        /// validation.
        /// </summary>
        [Required]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        [StringLength(255)]
        public string NOME { get; set; }

        /// <summary>
        /// CFOP and ORIGEMMERCADORIA are non-nullable shorts, so an instance that never sets them
        /// holds 0, and no annotation rejects 0.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public short CFOP { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public short ORIGEMMERCADORIA { get; set; }

        /// <summary>
        /// Required combined with a length of 2 to 3 means "00" and "101" pass, "1" and "1000"
        /// fail, and an empty string or null fail through Required.
        /// </summary>
        [Required]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        [StringLength(3, MinimumLength = 2)]
        public string SITUACAOTRIBUTARIA { get; set; }

        /// <summary>
        /// Nullable mode codes such as this one and CODIGOMODALIDADEBCICMSST may be left null, and
        /// no annotation restricts their values.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<short> CODIGOMODALIDADEBCICMS { get; set; }

        /// <summary>
        /// Range(0, 100) bounds this property and every other one marked the same way: 12.5 passes,
        /// while -1 and 101 fail. A null value never fails the Range check, so an unset optional
        /// rate still validates.
        /// </summary>
        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCENTUALREDUCAOBCICMS { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no product code. No attribute here ties it to the PRODUTO
        /// navigation below.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<int> CODIGOPRODUTO { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> ALIQUOTAICMS { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCFCP { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<short> CODIGOMODALIDADEBCICMSST { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCMVAST { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCREDUBCICMSST { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> ALIQUOTAICMSST { get; set; }

        [Range(0,100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCFCPST { get; set; }

        /// <summary>
        /// Range(0, double.MaxValue) accepts any non-negative amount: 0 and 1500.75 pass, and -0.01
        /// fails. VALICMSPROPRIOSUB, VALICMSSTRET, VALBCFCPSTRET and VALFCPSTRET have the same
        /// bound. DisplayName gives only this property a readable label for tools that show
        /// property names.
        /// </summary>
        [DisplayName("Valor da BC do ICMS ST retido")]
        [Range(0, double.MaxValue)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> VALBCICMSSTRET { get; set; }

        [Range(0,100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> ALIQUOTASUPCONSUMIDOR { get; set; }

        [Range(0, double.MaxValue)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> VALICMSPROPRIOSUB { get; set; }

        [Range(0, double.MaxValue)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> VALICMSSTRET { get; set; }

        [Range(0, double.MaxValue)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> VALBCFCPSTRET { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCFCPSTRET { get; set; }

        [Range(0, double.MaxValue)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> VALFCPSTRET { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<short> CODIGOMOTIVOICMSDESNONERADO { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCICMSDESON { get; set; }

        /// <summary>
        /// Unlike the nullable fields around it, this is a plain short, so it always has a value,
        /// and that value is 0 when never set.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public short ICMSDESONDIMINUIVALORNF { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCCREDITOSN { get; set; }

        [Range(0,100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCREDUBCEFET { get; set; }

        [Range(0,100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> PERCICMSEFET { get; set; }

        /// <summary>
        /// MinimumLength equals the maximum, so a value must be exactly two characters when
        /// present: "01" passes, while "1" or "" fail. The field is not Required, so null passes.
        /// The same pattern fixes the TIPOALIQUOTA fields at one character, SITUACAOTRIBUTARIAIS
        /// and SITUACAOTRIBUTARIAIBSCBS at three, and the CLASSIFICACAOTRIB fields at six.
        /// </summary>
        [StringLength(2, MinimumLength = 2)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string SITUACAOTRIBUTARIAPIS { get; set; }

        [StringLength(2, MinimumLength = 2)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string SITUACAOTRIBUTARIACOFINS { get; set; }

        [StringLength(1, MinimumLength = 1)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string TIPOALIQUOTAPIS { get; set; }

        [StringLength(1, MinimumLength = 1)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string TIPOALIQUOTACOFINS { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> ALIQUOTAPIS { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public Nullable<decimal> ALIQUOTACOFINS { get; set; }

        [StringLength(3, MinimumLength = 3)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string SITUACAOTRIBUTARIAIS { get; set; }

        [StringLength(6, MinimumLength = 6)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string CLASSIFICACAOTRIBIS { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        [Range(0, 100)]
        public Nullable<decimal> ALIQUOTAIS { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        [Range(0, 100)]
        public Nullable<decimal> ALIQUOTAESPECIS { get; set; }

        /// <summary>
        /// There is no StringLength here, so validation puts no limit on the length of this value.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string UNIDADETRIBUTAVELIS { get; set; }

        [StringLength(3, MinimumLength = 3)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public string SITUACAOTRIBUTARIAIBSCBS { get; set; }
        [StringLength(6, MinimumLength = 6)]
        public string CLASSIFICACAOTRIBIBSCBS { get; set; }

        /// <summary>
        /// decimal? is the same type as the Nullable&lt;decimal&gt; used above, so the change of
        /// spelling affects neither mapping nor validation.
        /// </summary>
        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? ALIQUOTAIBSUF { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? PERCREDALIQIBSUF { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? ALIQEFETIBSUF { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? ALIQUOTAIBSMUN { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? PERCREDALIQIBSMUN { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? ALIQEFETIBSMUN { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? ALIQUOTACBS { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? PERCREDALIQCBS { get; set; }

        [Range(0, 100)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public decimal? ALIQEFETCBS { get; set; }

        /// <summary>
        /// Navigations are virtual so Entity Framework can override them in proxy subclasses for
        /// lazy loading when that is enabled. Several carry a 1 suffix because a scalar property
        /// already uses the plain name, and a class cannot have two members with the same name.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual CFOP CFOP1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual ORIGEMMERCADORIA ORIGEMMERCADORIA1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual SITUACAOTRIBUTARIA SITUACAOTRIBUTARIA1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual SITUACAOTRIBUTARIAIS SITUACAOTRIBUTARIAIS1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual CLASSIFICACAOTRIBUTARIAIS CLASSIFICACAOTRIBUTARIAIS { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual SITUACAOTRIBUTARIAIBSCBS SITUACAOTRIBUTARIAIBSCBS1 { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual CLASSIFICACAOTRIBUTARIAIBSCBS CLASSIFICACAOTRIBUTARIAIBSCBS { get; set; }
        /// <summary>
        /// PRODUTO is a single reference and PRODUTOS is a collection. They are separate
        /// navigations, so assigning one leaves the other unchanged.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual PRODUTOS PRODUTO { get; set; }
        /// <summary>
        /// This is the set the constructor initializes; assigning a new collection through the
        /// setter replaces that set.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
    }
}
