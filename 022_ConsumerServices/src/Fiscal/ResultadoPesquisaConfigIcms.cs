/*
 * One row produced by ConfigIcmsService.Pesquisar. The three descriptions come from the related
 * CFOP1, ORIGEMMERCADORIA1 and SITUACAOTRIBUTARIA1 records, read through their CODIGODESCRICAO.
 */
namespace Consumer.Services.Fiscal
{
    public class ResultadoPesquisaConfigIcms
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string SituacaoTributaria { get; set; }
        public decimal? AliquotaIcms { get; set; }
        public decimal? PercentualReducaoBCIcms { get; set; }
        public string CfopDescricao { get; set; }
        public string OrigemMercadoriaDescricao { get; set; }
        public string SituacaoTributariaDescricao { get; set; }
    }
}
