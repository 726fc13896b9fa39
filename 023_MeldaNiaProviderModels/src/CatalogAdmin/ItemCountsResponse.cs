/*
 * Carries item totals for a merchant, split by item kind and by active or paused state.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin;

public class ItemCountsResponse : Response
{
    public int Total { get; set; }
    public int Simple { get; set; }
    public int BySize { get; set; }
    public int Combo { get; set; }
    public int Active { get; set; }
    public int Paused { get; set; }
}
