/*
 * Holds one electronic invoice as a plain data model: identity and audit timestamps, header codes,
 * issuer fields, money totals, and child lists for references, items and payments. The
 * DataAnnotations attributes limit length, presence and sign, but only when a validator runs; the
 * setters themselves enforce nothing. The constructor creates every child list empty, so callers
 * can add to them without null checks.
 */
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Consumer.Services.Fiscal.Info.Modelos
{
    public class NFeInfo
    {
        /// <summary>
        /// Codigo and AtualizadoEm may stay null, while InseridoEm is a non-nullable DateTime and
        /// holds DateTime.MinValue until it is assigned.
        /// </summary>
        public long? Codigo { get; set; }
        public DateTime InseridoEm { get; set; }
        public DateTime? AtualizadoEm { get; set; }

        public short CodNFTipo { get; set; }
        public int? CodPedido { get; set; }
        public int? CodProdutoNFReclas { get; set; }

        /// <summary>
        /// The null! initializer only silences nullable warnings, so the value is really null until
        /// set, and Required then fails. StringLength caps the maximum only: 4 characters pass and
        /// 5 fail.
        /// </summary>
        [Required, StringLength(4)]
        public string A02_versao { get; set; } = null!;

        /// <summary>
        /// There is no Required here, so null passes validation even though the type is
        /// non-nullable; a 48-character value fails.
        /// </summary>
        [StringLength(47)]
        public string A03_Id { get; set; } = null!;

        /// <summary>
        /// The short and int header fields carry no attributes, so any value in the type's range is
        /// accepted, and unset ones stay 0.
        /// </summary>
        public short B02_cUF { get; set; }
        public int B03_cNF { get; set; }

        [Required, StringLength(60)]
        public string B04_natOp { get; set; } = null!;

        public short B06_mod { get; set; }
        public short B07_serie { get; set; }
        public int B08_nNF { get; set; }
        public short B11_tpNF { get; set; }
        public short B11a_idDest { get; set; }
        public int B12_cMunFG { get; set; }
        public int B12A_cMunFGIBS { get; set; }
        public short B22_tpEmis { get; set; }
        public short B23_cDV { get; set; }
        public short B24_tpAmb { get; set; }
        public short B25_finNFe { get; set; }
        public short B25a_indFinal { get; set; }
        public short B25b_indPres { get; set; }
        public short B25c_indIntermed { get; set; }
        public short B26_procEmi { get; set; }

        [Required, StringLength(20)]
        public string B27_verProc { get; set; } = null!;

        /// <summary>
        /// Both document fields are optional, with limits of 14 and 11 characters; nothing here
        /// requires exactly one of them or forbids both.
        /// </summary>
        [StringLength(14)]
        public string? C02_CNPJ { get; set; }

        [StringLength(11)]
        public string? C02a_CPF { get; set; }

        [StringLength(60)]
        public string? C03_xNome { get; set; }

        public short C21_CRT { get; set; }

        /// <summary>
        /// The same Range applies to every nullable total: -0.01 fails, 0 passes, and null skips
        /// the check because RangeAttribute treats null as valid.
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? W03_vBC { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W04_vICMS { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W04a_vICMSDeson { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W04h_vFCP { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W05_vBCST { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W06_vST { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W06a_vFCPST { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W06b_vFCPSTRet { get; set; }

        /// <summary>
        /// Required can never fail on a non-nullable decimal, so an unset value of 0 passes both
        /// Required and Range.
        /// </summary>
        [Required, Range(0, double.MaxValue)]
        public decimal W07_vProd { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W08_vFrete { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W09_vSeg { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W10_vDesc { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W11_vII { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W12_vIPI { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W12a_vIPIDevol { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W13_vPIS { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W14_vCOFINS { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W15_vOutro { get; set; }

        /// <summary>
        /// Nothing in this model checks W16_vNF against the other totals, so any sum rule must be
        /// kept by the code that fills it.
        /// </summary>
        [Required, Range(0, double.MaxValue)]
        public decimal W16_vNF { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W16a_vTotTrib { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W33_vIs { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W35_vBCIbsCbs { get; set; }

        /// <summary>
        /// W38_vDif, W43_vDif and W53_vDif are three separate properties, and each is validated on
        /// its own.
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? W38_vDif { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W39_VDevTrib { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W41_vIbsUF { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W43_vDif { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W44_vDevTtrib { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W46_vIbsMun { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W47_vIbs { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W48_vCredPres { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W49_vCredPresCondSus { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W53_vDif { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W54_VDevTtrib { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W56_vCbs { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W56a_vCredPres { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W56b_vCredPresCondSus { get; set; }

        [Range(0, double.MaxValue)]
        public decimal? W60_vNFTot { get; set; }

        [StringLength(14)]
        public string? YB02_CNPJ { get; set; }

        [StringLength(60)]
        public string? YB03_idCadIntTran { get; set; }

        [StringLength(500)]
        public string? Z02_infAdFisco { get; set; }

        [StringLength(5000)]
        public string? Z03_infCpl { get; set; }

        /// <summary>
        /// These nested objects are not initialized and stay null until assigned;
        /// Validator.TryValidateObject does not descend into them unless asked.
        /// </summary>
        public NFeInfoDestinatario? Destinatario { get; set; }

        public NFeInfoIntermediador? Intermediador { get; set; }

        /// <summary>
        /// The lists have public setters, so a caller can still assign null after the constructor
        /// has run.
        /// </summary>
        public List<NFeReferencia> Referencias { get; set; }

        public List<NFeItem> Itens { get; set; }

        public List<NFePagamento> Pagamentos { get; set; }

        public NFeInfo()
        {
            // The collection expressions create a new empty List for each instance, so no two
            // invoices share a list.
            Referencias = [];
            Itens = [];
            Pagamentos = [];
        }
    }
}
