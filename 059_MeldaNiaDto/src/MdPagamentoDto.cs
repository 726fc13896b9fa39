namespace MeldaNia.Dto
{
    /// <summary>
    /// A payment of a MeldaNia order: method and card brand by their codes on the platform, the
    /// value and, for cash, the amount the change is for.
    /// </summary>
    public class MdPagamentoDto
    {
        public long Codigo { get; set; }
        public int CodigoMetodoPagto { get; set; }
        public string DescricaoMetodoPagto { get; set; }
        public int? CodigoBandeira { get; set; }
        public string DescricaoBandeira { get; set; }
        public decimal Valor { get; set; }
        public decimal? TrocoPara { get; set; }
    }
}
