using MeldaNia.Provider.Services;
using System;
using System.Net.Http;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Consumer.Providers.Application.Services;
using Consumer.Core.Providers.Customizations;

namespace MeldaNia.Provider;

/// <summary>
/// Represents the MeldaNia client, providing access to various services.
/// </summary>
public class MeldaNiaClient : IMeldaNiaClient
{
    /// <summary>
    /// Gets the settings for the MeldaNia API.
    /// </summary>
    public MeldaNiaSettings Settings { get; private set; }

    /// <summary>
    /// Gets the Benefits service.
    /// </summary>
    public IBenefitsService Benefits { get; private set; }

    /// <summary>
    /// Gets the Catalog service.
    /// </summary>
    public ICatalogService Catalog { get; private set; }

    /// <summary>
    /// Gets the catalog sync (polling integration) service.
    /// </summary>
    public ICatalogSyncService CatalogSync { get; private set; }

    /// <summary>
    /// Gets the catalog admin service (internal/backoffice catalog endpoints).
    /// </summary>
    public ICatalogAdminService CatalogAdmin { get; private set; }

    /// <summary>
    /// Gets the Logistics service.
    /// </summary>
    public ILogisticsService Logistics { get; private set; }

    /// <summary>
    /// Gets the Merchants service.
    /// </summary>
    public IMerchantsService Merchants { get; private set; }

    /// <summary>
    /// Gets the Polling service.
    /// </summary>
    public IPollingService Polling { get; private set; }

    /// <summary>
    /// Gets the Sales service.
    /// </summary>
    public ISalesService Sales { get; private set; }

    /// <summary>
    /// Gets the service of MeldaNia.
    /// </summary>
    public IMeldaNiaService MeldaNia { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="MeldaNiaClient"/> class.
    /// </summary>
    /// <param name="settings">The settings for the MeldaNia API.</param>
    /// <param name="clientFactory">The HTTP client factory.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="initOptions">An optional action to initialize the base service options.</param>
    public MeldaNiaClient(IOptionsSnapshot<MeldaNiaSettings> settings, IHttpClientFactory clientFactory, ILogger<MeldaNiaClient> logger, Action<IBaseService>? initOptions = null) : this(settings.Value, clientFactory, logger, initOptions) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MeldaNiaClient"/> class.
    /// </summary>
    /// <param name="settings">The settings for the MeldaNia API.</param>
    /// <param name="clientFactory">The HTTP client factory.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="initOptions">An optional action to initialize the base service options.</param>
    public MeldaNiaClient(MeldaNiaSettings settings, IHttpClientFactory clientFactory, ILogger<MeldaNiaClient> logger, Action<IBaseService>? initOptions = null)
    {
        // The settings object is kept by reference, not copied; the address properties are read at
        // request time.
        Settings = settings;

        // Every service below receives the same settings instance, factory, logger and init
        // action, so changing a setting after construction is seen by all of them.
        Benefits = new BenefitsService(settings, clientFactory, logger, initOptions);

        Catalog = new CatalogService(settings, clientFactory, logger, initOptions);

        CatalogSync = new CatalogSyncService(settings, clientFactory, logger, initOptions);

        CatalogAdmin = new CatalogAdminService(settings, clientFactory, logger, initOptions);

        Logistics = new LogisticsService(settings, clientFactory, logger, initOptions);

        Merchants = new MerchantsService(settings, clientFactory, logger, initOptions);

        Polling = new PollingService(settings, clientFactory, logger, initOptions);

        Sales = new SalesService(settings, clientFactory, logger, initOptions);

        MeldaNia = new MeldaNiaService(settings, clientFactory, logger, initOptions);
    }

    /// <summary>
    /// Creates a new instance of the <see cref="MeldaNiaClient"/> class without a DI context.
    /// </summary>
    /// <param name="settings">The settings for the MeldaNia API.</param>
    /// <returns>A new instance of <see cref="MeldaNiaClient"/>.</returns>
    public static IMeldaNiaClient CreateClient(MeldaNiaSettings settings, Action<IBaseService>? initOptions = null)
    {
        // Outside dependency injection the client supplies its own factory and a no-op logger, so
        // callers need only settings.
        var client = new CustomHttpClientFactory();
        var logger = new CustomNullLogger<MeldaNiaClient>();
        // The same init action is passed through to each service, as in the injected path.
        return new MeldaNiaClient(settings, client, logger, initOptions);
    }
}
