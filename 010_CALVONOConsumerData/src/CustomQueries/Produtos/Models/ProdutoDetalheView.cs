/*
 * Holds one row of codes, prices, stock quantities and many tax-setting fields, all plain
 * auto-properties except two read-only computed strings. SituacaoEstoque classifies the stock
 * position from EstoqueControlado, QtdEstoque and QtdEstoqueMinimo. PrecoVendaPorTamanho formats
 * MenorPrecoVenda and MaiorPrecoVenda as a range. Both are recomputed on every read from the
 * current property values, so they reflect inputs as soon as those are set and need no particular
 * order of assignment.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Produtos.Models
{
    public class ProdutoDetalheView
    {
        public int CodigoProduto { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string CodigoPersonalizado { get; set; }
        public int? CodigoProdutoTipo { get; set; }
        public bool Personalizavel { get; set; }
        public short OrdemEtiqueta { get; set; }
        public string DescricaoEtiqueta { get; set; }
        public string NomeProduto { get; set; }
        public decimal? PrecoCusto { get; set; }
        public decimal? PrecoVenda { get; set; }
        public string UnidadeComercializacao { get; set; }
        public short OrdemProduto { get; set; }
        public decimal? QtdEstoque { get; set; }
        public decimal? QtdEstoqueMinimo { get; set; }
        /// <summary>
        /// Only SituacaoEstoque reads this flag; when it is false, that property ignores both
        /// quantities.
        /// </summary>
        public bool EstoqueControlado { get; set; }
        public bool StatusVenda { get; set; }
        public string FichaTecnica { get; set; }

        /// <summary>
        /// The checks run in order, and a quantity of zero or less wins first. So 0 against a
        /// minimum of 5 gives insufficient stock, 3 against 5 gives below minimum, and 5 or 8
        /// against 5 gives regular. Comparisons on the nullable decimals are false whenever either
        /// side is null. A null QtdEstoque, or a positive one with a null minimum, therefore
        /// matches no branch, and the initial value is returned.
        /// </summary>
        public string SituacaoEstoque
        {
            get
            {
                var retorno = "";
                // Products without stock control skip the quantity checks entirely, whatever
                // values the quantities hold.
                if (this.EstoqueControlado)
                {
                    if (this.QtdEstoque <= 0)
                        retorno = "Estoque insuficiente";
                    else if (this.QtdEstoque < this.QtdEstoqueMinimo)
                        retorno = "Estoque abaixo do mínimo";
                    else if (this.QtdEstoque >= this.QtdEstoqueMinimo)
                        retorno = "Estoque regular";
                }
                else
                    retorno = "Não possui controle de estoque";
                return retorno;
            }
        }
        public DateTime? DataDelete { get; set; }
        public string TipoProdutoPersonalizado { get; set; }
        public decimal? MenorPrecoVenda { get; set; }
        public decimal? MaiorPrecoVenda { get; set; }
        /// <summary>
        /// Each bound falls back to ND when its nullable source has no value. Present values use
        /// the n2 format: two decimals with group separators taken from the current culture. For
        /// example, 12.5 with no maximum gives 12.50 - ND under an English culture, and 1500 gives
        /// 1,500.00 there.
        /// </summary>
        public string PrecoVendaPorTamanho
        {
            get
            {
                var menorPrecoVenda = "ND";
                var maiorPrecoVenda = "ND";
                if (this.MenorPrecoVenda.HasValue)
                    menorPrecoVenda = this.MenorPrecoVenda.Value.ToString("n2");
                if (this.MaiorPrecoVenda.HasValue)
                    maiorPrecoVenda = this.MaiorPrecoVenda.Value.ToString("n2");
                return $"{menorPrecoVenda} - {maiorPrecoVenda}";
            }
        }
        public string DescricaoTamanho { get; set; }
        public string ProdutosComplemento { get; set; }
        public string NCM { get; set; }
        public string CEST { get; set; }
        public decimal? AliquotaTransparencia { get; set; }
        public string CodigoBeneficioFiscal { get; set; }

        public string SituacaoTributariaPis { get; set; }
        public string TipoAliquotaPis { get; set; }
        public decimal? AliquotaPis { get; set; }

        public string SituacaoTributariaCofins { get; set; }
        public string TipoAliquotaCofins { get; set; }
        public decimal? AliquotaCofins { get; set; }
        public string CodigoExcecaoTIPI { get; set; }
        public string IndicadorProducao { get; set; }


        public string TipoConfigICMS { get; set; }
        public string NomeConfigIcms { get; set; }
        public string CFOP { get; set; }
        public string OrigemMercadoria { get; set; }
        public string SituacaoTributaria { get; set; }
        public short? CodigoModalidadeBCIcms { get; set; }
        public decimal? PercentualReducaoBCIcms { get; set; }
        public decimal? AliquotaIcms { get; set; }
        public decimal? PercFcp { get; set; }

        public short? CodigoModalidadeBCIcmsST { get; set; }
        public decimal? PercMvaST { get; set; }
        public decimal? PercReduBCIcmsST { get; set; }
        public decimal? AliquotaIcmsST { get; set; }
        public decimal? PercFcpST { get; set; }
        public decimal? ValBCIcmsSTRet { get; set; }
        public decimal? AliquotaSupConsumidor { get; set; }
        public decimal? ValIcmsProprioSub { get; set; }
        public decimal? ValIcmsSTRet { get; set; }
        public decimal? ValBCFcpSTRet { get; set; }
        public decimal? PercFcpSTRet { get; set; }
        public decimal? ValFcpSTRet { get; set; }
        public short? CodigoMotivoIcmsDesnonerado { get; set; }
        public decimal? PercIcmsDeson { get; set; }
        public short? IcmsDesonDiminuiValorNF { get; set; }
        public decimal? PercCreditoSN { get; set; }
        public decimal? PercReduBCEfet { get; set; }
        public decimal? PercIcmsEfet { get; set; }

        public string SituacaoTributariaIs { get; set; }
        public string ClassificacaoTribIS { get; set; }
        public decimal? AliquotaIs { get; set; }
        public decimal? AliquotaEspecIs { get; set; }
        public string UnidadeTributavelIS { get; set; }

        /// <summary>
        /// The AliqEfet fields below are stored as given and are not derived from the matching
        /// Aliquota and PercRedAliq fields, so changing a rate or reduction leaves them untouched.
        /// </summary>
        public string SituacaoTributariaIbsCbs { get; set; }
        public string ClassificacaoTribIbsCbs { get; set; }
        public decimal? AliquotaIbsUF { get; set; }
        public decimal? PercRedAliqIbsUF { get; set; }
        public decimal? AliqEfetIbsUF { get; set; }
        public decimal? AliquotaIbsMun { get; set; }
        public decimal? PercRedAliqIbsMun { get; set; }
        public decimal? AliqEfetIbsMun { get; set; }
        public decimal? AliquotaCbs { get; set; }
        public decimal? PercRedAliqCbs { get; set; }
        public decimal? AliqEfetCbs { get; set; }

    }
}
