/*
 * Declares Entity Framework entity classes mapped to tables in the "Firebird" schema, with no
 * behaviour beyond constructors that start collection properties empty. Data annotations do two
 * jobs: Table, Key and DatabaseGenerated shape the mapping, while StringLength, Range and Required
 * are checked whenever model validation runs. Some keys are marked DatabaseGeneratedOption.None,
 * so the caller must assign CODIGO before inserting. Others are Identity, so the database assigns
 * it on save. Navigation properties are virtual, which lets Entity Framework substitute
 * lazy-loading proxies when that feature is enabled.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

#pragma warning disable 1591

namespace CALVONO.Consumer.Data.Entities
{

    /// <summary>
    /// Holds one row of tax figures keyed by a caller-assigned CODIGO. No foreign-key property
    /// besides the key is declared for the NFITEM navigation.
    /// </summary>
    [Table("Firebird.NFITEMICMS")]
    public class NFITEMICMS
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }

        public short N11_ORIG { get; set; }

        /// <summary>
        /// Accepts strings of two or three characters, so "00" and "101" pass and "1" fails; a null
        /// value passes because StringLength does not check null.
        /// </summary>
        [StringLength(3, MinimumLength=2)]
        public string N12_CST { get; set; }

        public short N13_MODBC { get; set; }

        /// <summary>
        /// Range bounds are inclusive, so 0 and 100 both pass and -0.01 fails; because the property
        /// is nullable and RangeAttribute accepts null, an unset value also passes.
        /// </summary>
        [Range(0, 100)]
        public decimal? N14_PREDBC { get; set; }

        /// <summary>
        /// The double overload compares after converting to double; since every decimal is far
        /// below double.MaxValue, this effectively enforces only a non-negative lower bound.
        /// </summary>
        [Range(0d, double.MaxValue)]
        public decimal? N15_VBC { get; set; }

        [Range(0, 100)]
        public decimal? N16_PICMS { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N16A_VICMSOP { get; set; }

        [Range(0, 100)]
        public decimal? N16B_PDIF { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N16C_VICMSDIF { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N17_VICMS { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N17A_VBCFCP { get; set; }

        [Range(0, 100)]
        public decimal? N17B_PFCP { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N17C_VFCP { get; set; }

        public short? N18_MODBCST { get; set; }

        /// <summary>
        /// Although this is also a percentage field, MVA margins can exceed 100, so only the
        /// lower bound is validated.
        /// </summary>
        [Range(0d, double.MaxValue)]
        public decimal? N19_PMVAST { get; set; }


        /// <summary>
        /// Percentage fields use the int overload of Range with 0 to 100, while monetary and base
        /// values use the 0d to double.MaxValue form; a new field should follow the matching
        /// pattern.
        /// </summary>
        [Range(0, 100)]
        public decimal? N20_PREDBCST { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N21_VBCST { get; set; }

        [Range(0, 100)]
        public decimal? N22_PICMSST { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N23_VICMSST { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N23A_VBCFCPST { get; set; }

        [Range(0, 100)]
        public decimal? N23B_PFCPST { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N23D_VFCPST { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N26_VBCSTRET { get; set; }


        [Range(0, 100)]
        public decimal? N26A_PST { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N26B_VICMSSUBSTITUTO { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N27_VICMSSTRET { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N27A_VBCFCPSTRET { get; set; }

        [Range(0, 100)]
        public decimal? N27B_PFCPSTRET { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N27D_VFCPSTRET { get; set; }

        /// <summary>
        /// Nullable shorts without Range accept any short value, negatives included, so no code
        /// range is enforced here.
        /// </summary>
        public short? N28_MOTDESICMS { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N28A_VICMSDESON { get; set; }


        [Range(0d, double.MaxValue)]
        public decimal? N28_VICMSDESONDESCNF { get; set; }

        [Range(0, 100)]
        public decimal? N29_PCREDSN { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N30_VCREDICMSSN { get; set; }

        [Range(0, 100)]
        public decimal? N34_PREDBCEFET { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N35_VBCEFET { get; set; }

        [Range(0, 100)]
        public decimal? N36_PICMSEFET { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? N37_VICMSEFET { get; set; }

        // Grupo i05 informacoes adicionaius para incentivos de icms

        public string I05H_CCREDPRESUMIDO { get; set; }

        /// <summary>
        /// The three I05 fields follow the same pattern: a free string with no length limit, a
        /// percentage capped at 100, and a non-negative amount.
        /// </summary>
        [Range(0, 100)]
        public decimal? I05I_PCREDPRESUMIDO { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? I05J_VCREDPRESUMIDO { get; set; }


        public virtual NFITEM NFITEM { get; set; }
    }

    /// <summary>
    /// Lookup table whose short CODIGO is assigned by the caller rather than generated.
    /// </summary>
    [Table("Firebird.NFTIPO")]
    public class NFTIPO
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
        public short CODIGO { get; set; }

        [StringLength(100)]
        public string NOME { get; set; }


        public virtual ICollection<NFINFO> NFINFO { get; set; }

        public NFTIPO()
        {
            // Starting with an empty HashSet lets callers add NFINFO entries to a new instance
            // without a null check; adding an object already in the set is ignored.
            this.NFINFO = new System.Collections.Generic.HashSet<NFINFO>();
        }
    }

    /// <summary>
    /// CODIGO is caller-assigned like the other item tables, and the row reaches its item only
    /// through the NFITEM navigation.
    /// </summary>
    [Table("Firebird.NFITEMPIS")]
    public class NFITEMPIS
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }

        [StringLength(1)]
        public string TIPOALIQUOTA { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only strings, and StringLength caps the
        /// value at two characters, so "1" and "01" pass while "" and "001" fail.
        /// </summary>
        [Required]
        [StringLength(2)]
        public string Q06_CST { get; set; }

        /// <summary>
        /// Both base and rate fields are optional; validation does not force either one to be
        /// filled.
        /// </summary>
        [Range(0d, double.MaxValue)]
        public decimal? Q07_VBC { get; set; }

        [Range(0, 100)]
        public decimal? Q08_PPIS { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? Q09_VPIS { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? Q10_QBCPROD { get; set; }

        [Range(0d, double.MaxValue)]
        public decimal? Q11_VALIQPROD { get; set; }


        public virtual NFITEM NFITEM { get; set; }
    }

    /// <summary>
    /// Child row of NFINFO whose key is supplied by the caller.
    /// </summary>
    [Table("Firebird.NFINFOINTERMED")] 
    public class NFINFOINTERMED
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }

        /// <summary>
        /// Only the maximum length is checked, so a shorter string passes validation.
        /// </summary>
        [StringLength(14)]
        public string YB02_CNPJ { get; set; }

        [StringLength(60)]
        public string YB03_IDCADINTTRAN { get; set; }


        public virtual NFINFO NFINFO { get; set; }
    }

    /// <summary>
    /// Uses an Identity key, so CODIGO is filled by the database on insert. The three dates are
    /// non-nullable: if unset they stay at DateTime.MinValue, and no code compares INICIOEM with
    /// TERMINOEM.
    /// </summary>
    [Table("Firebird.PRODUTONFRECLAS")]
    public class PRODUTONFRECLAS
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Identity)]
        public int CODIGO { get; set; }

        public System.DateTime DATAINSERT { get; set; }

        public System.DateTime INICIOEM { get; set; }

        public System.DateTime TERMINOEM { get; set; }
    }

    /// <summary>
    /// Unlike the caller-keyed children above, this row gets its CODIGO from the database, and its
    /// parent is held both as the CODNFINFO number and the NFINFO navigation.
    /// </summary>
    [Table("Firebird.NFREFERENCIA")]
    public class NFREFERENCIA
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Identity)]
        public long CODIGO { get; set; }

        public long CODNFINFO { get; set; }

        /// <summary>
        /// Must be non-empty and at most 44 characters; shorter values are not rejected.
        /// </summary>
        [Required]
        [StringLength(44)]
        public string BA02_REFNFE { get; set; }


        public virtual NFINFO NFINFO { get; set; }
    }

    /// <summary>
    /// Database-generated key; several payment rows may share one CODNFINFO, since that column is
    /// not part of the key.
    /// </summary>
    [Table("Firebird.NFPAGAMENTO")]

    public class NFPAGAMENTO
    {
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Identity)]
        public long CODIGO { get; set; }

        public long CODNFINFO { get; set; }

        public int? CODPAGAMENTO { get; set; }

        public short YA01B_INDPAG { get; set; }

        public short YA02_TPAG { get; set; }

        [StringLength(60)]
        public string YA02A_XPAG { get; set; }

        /// <summary>
        /// Non-nullable, so an unset amount is 0, which satisfies the inclusive lower bound.
        /// </summary>
        [Range(0d, double.MaxValue)]
        public decimal YA03_VPAG { get; set; }

        public short? YA04A_TPINTEGRA { get; set; }

        [StringLength(14)]
        public string YA05_CNPJ { get; set; }

        public short? YA06_TBAND { get; set; }

        [StringLength(20)]
        public string YA07_CAUT { get; set; }

        public short? WA05_CADMCSAT { get; set; }

        /// <summary>
        /// Carries no Range attribute, so validation accepts negative values here.
        /// </summary>
        public decimal? YA09_VTROCO { get; set; }

        public virtual NFINFO NFINFO { get; set; }
    }

    [Table("Firebird.PAGAMENTOSPREVISTOS")]
    public class PAGAMENTOSPREVISTOS
    {

      public PAGAMENTOSPREVISTOS()
      {
      }


      /// <summary>
      /// With no DatabaseGenerated attribute, Entity Framework's convention treats a single integer
      /// key like this as generated by the database.
      /// </summary>
      [Key]
      public System.Int32 CODIGO { get; set; }

      public System.Int32? CODIGOPEDIDO { get; set; }

      public System.Int32? CODIGOFORMAPAGAMENTO { get; set; }

      public System.Int32? CODIGOPAGAMENTO { get; set; }

      public System.Int32? CODIGOUSUARIO { get; set; }

      public System.Decimal? VALOR { get; set; }

      public System.Decimal? VALORTROCO { get; set; }

      public System.DateTime? DATAPAGAMENTO { get; set; }

      public System.Int16? OPERADORACARTAO { get; set; }

      [StringLength(255)]
      public System.String OBSERVACAO { get; set; }

      public System.DateTime? DATAEFETIVACAO { get; set; }

      public System.DateTime? DATADELETE { get; set; }

      public System.Int32? CODIGOUSUARIOCADASTRO { get; set; }

      [StringLength(1)]
      public System.String PREPAGO { get; set; }


      public virtual FORMASPAGAMENTO FORMASPAGAMENTO { get; set; }
      public virtual PEDIDOS PEDIDOS { get; set; }
      public virtual USUARIOS USUARIOS { get; set; }
      /// <summary>
      /// The suffix is needed because the class already has a scalar property named
      /// OPERADORACARTAO, and C# forbids two members with one name.
      /// </summary>
      public virtual OPERADORACARTAO OPERADORACARTAO1 { get; set; }
      public System.Int16? CODIGOCREDENCIADORACARTAO { get; set; }
      [StringLength(50)]
      public System.String NUMEROAUTORIZACAOCARTAO { get; set; }
    }

    [Table("Firebird.PEDIDOGRUPOENTREGA")]
    public class PEDIDOGRUPOENTREGA
    {
        /// <summary>
        /// Because the order code is the whole key and is caller-assigned, each order can have at
        /// most one row here and so at most one GRUPOENTREGA.
        /// </summary>
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.None)]
        public System.Int32 CODIGOPEDIDO { get; set; }

        [Required]
        public System.Int32 CODIGOGRUPOENTREGA { get; set; }

        /// <summary>
        /// Optional position value; nothing here checks that it is unique within a group.
        /// </summary>
        public System.Int32? SEQUENCIA { get; set; }

        public System.DateTime DATAINSERT { get; set; }


        public virtual PEDIDOS PEDIDOS { get; set; }
        public virtual GRUPOENTREGA GRUPOENTREGA { get; set; }
    }

    [Table("Firebird.INDICADORPRODUCAO")]
    public class INDICADORPRODUCAO
    {

      public INDICADORPRODUCAO()
      {
      }


      [Key]
      public System.Int16 CODIGO { get; set; }

      /// <summary>
      /// Required, so neither NOME nor SIGLA may be null, empty or whitespace; SIGLA is limited to
      /// a single character.
      /// </summary>
      [Required]
      [StringLength(50)]
      public System.String NOME { get; set; }

      [Required]
      [StringLength(1)]
      public System.String SIGLA { get; set; }
    }

    [Table("Firebird.TAG")]
    public class TAG
    {

      public TAG()
      {
        // Starts the collection empty so new tags can take CONTATOTAG links at once without a null
        // check.
        this.CONTATOTAG = new System.Collections.Generic.HashSet<CONTATOTAG>();
      }


      [Key]
      public System.Int32 CODIGO { get; set; }

      [Required]
      [StringLength(50)]
      public System.String DESCRICAO { get; set; }

      [Required]
      [StringLength(20)]
      public System.String COR { get; set; }

      public System.DateTime DATAINSERT { get; set; }

      public System.DateTime? DATAUPDATE { get; set; }

      public System.DateTime? DATADELETE { get; set; }


      public virtual ICollection<CONTATOTAG> CONTATOTAG { get; set; }
    }

    [Table("Firebird.TAXAENTREGACEP")]
    public class TAXAENTREGACEP
    {

      public TAXAENTREGACEP()
      {
      }


      [Key]
      public System.Int32 CODIGO { get; set; }

      public System.Int32 CODIGOTAXAENTREGA { get; set; }

      /// <summary>
      /// Held as integers, so any leading zero in the source text is lost, and CEPFINAL,
      /// NUMEROINICIAL and NUMEROFINAL are optional bounds with no ordering check.
      /// </summary>
      public System.Int32 CEPINICIAL { get; set; }

      public System.Int32? CEPFINAL { get; set; }

      public System.Int32? NUMEROINICIAL { get; set; }

      public System.Int32? NUMEROFINAL { get; set; }



      public virtual TAXAENTREGA TAXAENTREGA { get; set; }
    }

    [Table("Firebird.TEFADQUIRENTE")]
    public class TEFADQUIRENTE
    {

      public TEFADQUIRENTE()
      {
      }


      [Key]
      public System.Int32 CODIGO { get; set; }

      [Required]
      [StringLength(100)]
      public System.String SIGLA { get; set; }

      public System.DateTime DATAINSERT { get; set; }

      public System.DateTime? DATAUPDATE { get; set; }

      public System.DateTime? DATADELETE { get; set; }

      public System.Int16? CODCREDENCIADORACARTAO { get; set; }

      /// <summary>
      /// Required plus a length of at most 14, so a blank or longer value fails validation.
      /// </summary>
      [Required]
      [StringLength(14)]
      public System.String CNPJ { get; set; }
    }

    [Table("Firebird.TEFTRANPAYGO")]
    public class TEFTRANPAYGO
    {

      public TEFTRANPAYGO()
      {
      }


      /// <summary>
      /// Int64 key with no generation attribute, following the same convention as the other integer
      /// keys.
      /// </summary>
      [Key]
      public System.Int64 CODIGO { get; set; }

      /// <summary>
      /// Required on a non-nullable DateTime, so the value defaults to DateTime.MinValue when not
      /// set.
      /// </summary>
      [Required]
      public System.DateTime CRIADOEM { get; set; }

      [Required]
      [StringLength(50)]
      public System.String PONTOCAPTURA { get; set; }

      [Required]
      [StringLength(25)]
      public System.String OPERACAO { get; set; }

      [Required]
      [StringLength(1)]
      public System.String REQUERCONFIRMACAO { get; set; }

      [Required]
      [StringLength(50)]
      public System.String NOMEPROVEDOR { get; set; }

      [Required]
      [StringLength(40)]
      public System.String REFTRANSACAOLOCAL { get; set; }

      [StringLength(50)]
      public System.String IDESTABELECIMENTO { get; set; }

      [StringLength(40)]
      public System.String REFTRANSACAOPAYGO { get; set; }

      [StringLength(40)]
      public System.String REFTRANSACAOPROVEDOR { get; set; }

      [StringLength(40)]
      public System.String CODIGOAUTORIZACAO { get; set; }

      [StringLength(14)]
      public System.String MOMENTO { get; set; }

      /// <summary>
      /// Stored as a string of up to 12 characters rather than a number, so Range cannot apply and
      /// any numeric parsing is left to the code that reads it.
      /// </summary>
      [StringLength(12)]
      public System.String VALOR { get; set; }

      [StringLength(20)]
      public System.String CARTAOTIPO { get; set; }

      [StringLength(20)]
      public System.String CARTAONOME { get; set; }

      [StringLength(100)]
      public System.String MENSAGEM { get; set; }

      [StringLength(40)]
      public System.String REFTRANSACAOLOCALORIG { get; set; }

      /// <summary>
      /// Non-nullable short, defaulting to 0 when not set.
      /// </summary>
      public System.Int16 STATUS { get; set; }

      [StringLength(30)]
      public System.String TIPOCONFIRMACAO { get; set; }

      public System.DateTime? CONFIRMADOEM { get; set; }

      public System.DateTime? ESTORNADOEM { get; set; }

      /// <summary>
      /// Optional numeric link kept as a plain value; no navigation property is declared for it.
      /// </summary>
      public System.Int64? CODIGOESTORNO { get; set; }

      public System.Int16? CODIGOPARCEIRO { get; set; }

      public System.Int32? CODIGOADQUIRENTE { get; set; }

      [StringLength(20)]
      public System.String NOMEPRODUTO { get; set; }

      [StringLength(3)]
      public System.String TIPOTRANSACAO { get; set; }
    }

    /// <summary>
    /// Stores configuration as GRUPO/PARAMETRO/VALOR rows per station; VALOR is free text up to 400
    /// characters, so readers must parse it.
    /// </summary>
    [Table("Firebird.CONFIGESTACAO")]
    public class CONFIGESTACAO
    {
      public CONFIGESTACAO()
      {
      }

      [Key]
      public System.Int32 CODIGO { get; set; }

      /// <summary>
      /// Required, and the key does not cover CODIGOESTACAO, GRUPO and PARAMETRO, so duplicate
      /// parameter rows for one station are not prevented by these annotations.
      /// </summary>
      [Required]
      public System.Int16 CODIGOESTACAO { get; set; }

      [Required]
      [StringLength(20)]
      public System.String GRUPO { get; set; }

      [StringLength(50)]
      public System.String PARAMETRO { get; set; }

      [StringLength(400)]
      public System.String VALOR { get; set; }

      public System.DateTime DATAINSERT { get; set; }
      public System.DateTime? DATAUPDATE { get; set; }
      public System.DateTime? DATADELETE { get; set; }

    }

    /// <summary>
    /// Same group, parameter and value layout as CONFIGESTACAO, but without a station column, so
    /// its rows are not split per station.
    /// </summary>
    [Table("Firebird.TEFCONFIG")]
    public class TEFCONFIG
    {
      public TEFCONFIG()
      {
      }

      [Key]
      public System.Int32 CODIGO { get; set; }


      [Required]
      [StringLength(20)]
      public System.String GRUPO { get; set; }

      [StringLength(50)]
      public System.String PARAMETRO { get; set; }

      [StringLength(400)]
      public System.String VALOR { get; set; }

      public System.DateTime DATAINSERT { get; set; }
      public System.DateTime? DATAUPDATE { get; set; }
      public System.DateTime? DATADELETE { get; set; }

    }

    [Table("Firebird.CONNECTCONFIG")]
    public class CONNECTCONFIG
    {
      public CONNECTCONFIG()
      {
      }

      /// <summary>
      /// Short key assigned by the caller; every other column is optional, so a row can be inserted
      /// with only CODIGO set.
      /// </summary>
      [Key]
      [DatabaseGenerated(DatabaseGeneratedOption.None)]
      public System.Int16 CODIGO { get; set; }

      [StringLength(255)]
      public System.String DATABASEID { get; set; }

      public System.DateTime? DATABASECREATION { get; set; }

      public System.DateTime? ULTIMASINCRONIZACAOCOMPLETA { get; set; }

      public System.DateTime? SINCRONIZACAOINICIADAEM { get; set; }

      /// <summary>
      /// Stored as a nullable short, so any value above 32767 cannot be held.
      /// </summary>
      public System.Int16? VERSAOBASE { get; set; }

      public System.DateTime? SOLICITACAOEXCLUSAOEM { get; set; }


    }

}

#pragma warning restore 1591
