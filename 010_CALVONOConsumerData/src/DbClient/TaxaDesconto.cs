/*
 * Holds the discount, service fee and delivery amounts for one record, with the two percentages
 * optional.
 */
namespace CALVONO.Consumer.Data.DbClient;

public class TaxaDesconto
{
    public int Codigo { get; set; }
    public decimal TotalDesconto { get; set; }
    public decimal? PercentualDesconto { get; set; }
    public decimal TotalServico { get; set; }
    public decimal? PercentualTaxaServico { get; set; }
    public decimal ValorEntrega { get; set; }
}
