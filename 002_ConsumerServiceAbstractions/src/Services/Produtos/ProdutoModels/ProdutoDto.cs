/*
 * Editable product record: type, customisation and discontinued flags, names and codes, unit,
 * service fee and kitchen settings, stock control, texts, and the fiscal fields for NFC-e
 * invoicing, such as NCM, CEST, benefit and presumed credit codes, ICMS, PIS and COFINS.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ProdutoDto
    {
        public int Codigo { get; set; }
        /// <summary>
        /// Fully qualified ProdutoTipos, since this file does not import CALVONO.Common.
        /// </summary>
        public CALVONO.Common.ProdutoTipos TipoProduto { get; set; }
        public bool Personalizavel { get; set; }
        public bool Descontinuado { get; set; }
        public string Nome { get; set; }
        public string CodigoPersonalizado { get; set; }
        public int CodigoEtiqueta { get; set; }
        /// <summary>
        /// Nullable short code, with SiglaUnidadeMedida holding the unit abbreviation.
        /// </summary>
        public short? CodigoUnidadeMedida { get; set; }
        public string SiglaUnidadeMedida { get; set; }
        public bool IsentoTaxaServico { get; set; }
        public bool ItemCozinha { get; set; }
        public int? CodigoCozinha { get; set; }
        public bool EstoqueControlado { get; set; }
        public string Descricao { get; set; }
        public string ModoPreparo { get; set; }
        public bool UtilizaNFCe { get; set; }
        public string Ncm { get; set; }
        public string Cest { get; set; }
        public decimal? AliquotaTransparencia { get; set; }
        public string CodBeneficioFiscal { get; set; }
        public string CodCreditoPresumido { get; set; }
        public decimal? PerCreditoPresumido { get; set; }
        public short? CodigoIndicadorProducao { get; set; }
        /// <summary>
        /// The UsaConfigIcms flag goes with the nullable CodigoConfigIcms below.
        /// </summary>
        public bool UsaConfigIcms { get; set; }
        public short? CodigoConfigIcms { get; set; }
        /// <summary>
        /// PIS and COFINS each have a tax situation code, a rate type text and a nullable rate.
        /// </summary>
        public string CodigoSituacaoTributariaPis { get; set; }
        public string TipoAliquotaPis { get; set; }
        public decimal? AliquotaPis { get; set; }
        public string CodigoSituacaoTributariaCofins { get; set; }
        public string TipoAliquotaCofins { get; set; }
        public decimal? AliquotaCofins { get; set; }
        public string ExTipi { get; set; }
    }
}
