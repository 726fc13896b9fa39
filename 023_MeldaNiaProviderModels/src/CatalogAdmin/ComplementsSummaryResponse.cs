/*
 * Carries aggregate figures for complements from the catalog admin API: counts by state, an
 * average sale price and the count without a linked product.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ComplementsSummaryResponse : Response
{
    public int Total { get; set; }

    public int Active { get; set; }

    public int Paused { get; set; }

    public decimal AverageSalePrice { get; set; }

    public int WithoutLinkedProduct { get; set; }
}
