namespace Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels
{
    /// <summary>
    /// A product detail with the promotion in force for it (the most recent one when several are).
    /// </summary>
    public class ProdutoPromocaoVigente
    {
        public int CodigoProdutoDetalhe { get; set; }
        public int CodigoPromocao { get; set; }
        public TiposPromocao TipoPromo { get; set; }
        public decimal? ValorQtdPromocional { get; set; }
    }
}
