/*
 * Exposes one client's settings and each service area as read-only properties. Callers reach
 * benefits, catalog, catalog sync, logistics, merchants, polling, sales and the rest from a single
 * object.
 */
using MeldaNia.Provider.Services;

namespace MeldaNia.Provider
{
    public interface IMeldaNiaClient
    {
        MeldaNiaSettings Settings { get; }
        IBenefitsService Benefits { get; }
        ICatalogService Catalog { get; }
        ICatalogSyncService CatalogSync { get; }
        ICatalogAdminService CatalogAdmin { get; }
        ILogisticsService Logistics { get; }
        IMerchantsService Merchants { get; }
        IPollingService Polling { get; }
        ISalesService Sales { get; }
        IMeldaNiaService MeldaNia { get; }
    }
}
