/*
 * Registers the infrastructure services in the dependency-injection container through the
 * AddInfrastructure extension method. It maps domain interfaces to repository, security and
 * external-service implementations. Nearly all are scoped, so one instance lives per scope;
 * IDbConnection and ConfigureDapper are transient. The Firebird connection string and the JWT
 * settings come from configuration. EF Core and the raw IDbConnection share one connection string,
 * and DbContext is aliased to the scoped ConsumerDbContext.
 */
using ComandaApp.Domain.ExternalServices;
using ComandaApp.Domain.Repositories.Authentication;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Payments;
using ComandaApp.Domain.Repositories.Promotions;
using ComandaApp.Domain.Repositories.Rewards;
using ComandaApp.Domain.Repositories.Tables;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Domain.Security.Cryptography;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Domain.Security.Tokens;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Infrastructure.ExternalServices.RepublicaVirtual;
using ComandaApp.Infrastructure.ExternalServices.ViaCep;
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Infrastructure.Persistence.Extensions;
using ComandaApp.Infrastructure.Repositories.Authentication;
using ComandaApp.Infrastructure.Repositories.Base;
using ComandaApp.Infrastructure.Repositories.Catalog;
using ComandaApp.Infrastructure.Repositories.Customers;
using ComandaApp.Infrastructure.Repositories.Orders;
using ComandaApp.Infrastructure.Repositories.Payments;
using ComandaApp.Infrastructure.Repositories.Promotions;
using ComandaApp.Infrastructure.Repositories.Rewards;
using ComandaApp.Infrastructure.Repositories.Tables;
using ComandaApp.Infrastructure.Repositories.Users;
using ComandaApp.Infrastructure.Security;
using ComandaApp.Infrastructure.Security.UserLogged;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace ComandaApp.Infrastructure;

public static class DependencyInjection
{
    /// <summary>
    /// The order of the four helper calls does not matter, because these are only descriptors until
    /// the provider is built and no service type here is registered twice.
    /// </summary>
    public static void AddInfrastructure(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddScoped<IPasswordEncryption ,PasswordEncryption>();
        services.AddScoped<ILoggedUser, LoggedUser>();
        
        AddRepositories(services);
        AddServiceInternal(services);
        AddToken(services, configuration);
        AddDbContext(services, configuration);
    }
    
    private static void AddServiceInternal(IServiceCollection services)
    {
        services.AddScoped<IRepublicaVirtualService, RepublicaVirtualService>();
        services.AddScoped<IViaCepService, ViaCepService>();
    }

    private static void AddRepositories(IServiceCollection serviceDescriptors)
    {
        #region Authentication
        
        serviceDescriptors.AddScoped<IAuthenticationRepository, AuthenticationRepository>();
        
        #endregion
        
        #region User
        
        serviceDescriptors.AddScoped<IReadOnlyUserRepository, UserRepository>();
        
        #endregion
        
        #region Catalog

        serviceDescriptors.AddScoped<IUnitOfWork, UnitOfWork>();
        serviceDescriptors.AddScoped<ISystemRepository, SystemRepository>();
        serviceDescriptors.AddScoped<IReadOnlyTableRepository, TableRepository>();
        serviceDescriptors.AddScoped<IConfigurationRepository, ConfigurationRepository>();
        serviceDescriptors.AddScoped<IReadOnlyProductRepository, ProductRepository>();
        serviceDescriptors.AddScoped<IReadOnlyCategoryRepository, CategoryRepository>();

        #endregion
        
        #region Customers
        
        // ContactRepository is registered under two interfaces, and within a scope the container
        // creates a separate instance for each interface.
        serviceDescriptors.AddScoped<IWriteOnlyContactRepository, ContactRepository>();
        serviceDescriptors.AddScoped<IReadOnlyContactRepository, ContactRepository>();

        #endregion
        
        #region Promotions
        
        serviceDescriptors.AddScoped<IReadOnlyPromotionRepository, PromotionRepository>();

        #endregion
        
        #region Order

        serviceDescriptors.AddScoped<IReadOnlyOrderRepository, OrderRepository>();
        serviceDescriptors.AddScoped<IReadOnlyOrderItemRepository, OrderItemRepository>();
        
        #endregion
        
        #region Payments

        serviceDescriptors.AddScoped<IReadOnlyPaymentRepository, PaymentRepository>();
        
        #endregion
        
        #region Customers

        // As with ContactRepository, each of these two interfaces gets its own scoped
        // AddressRepository instance.
        serviceDescriptors.AddScoped<IWriteOnlyAdrressRepository, AddressRepository>();
        serviceDescriptors.AddScoped<IReadOnlyAdrressRepository, AddressRepository>();
        
        #endregion
        
        #region Observation

        serviceDescriptors.AddScoped<IReadOnlyObservationRepository, ObservationRepository>();

        #endregion
        
        #region Wizard

        serviceDescriptors.AddScoped<IReadOnlyWizardRepository, WizardRepository>();

        #endregion
        
        #region MessageQueue

        serviceDescriptors.AddScoped<IMessageQueueRepository, MessageQueueRepository>();

        #endregion
        
        #region Rewards

        serviceDescriptors.AddScoped<IReadOnlyRewardsRepository, RewardsRepository>();

        #endregion
    }

    private static void AddDbContext(IServiceCollection serviceDescriptors, IConfiguration configuration)
    {
        // This is null when the FirebirdConnection entry is absent. The value is captured by both
        // the EF Core options lambda and the IDbConnection factory below.
        var connectionString = configuration.GetConnectionString("FirebirdConnection");
        
        serviceDescriptors.AddDbContext<ConsumerDbContext>(options =>
        {
            options.UseFirebird(connectionString, firebirdOptions =>
            {
                // This is the timeout in seconds for each command EF Core sends, fixed at 30
                // rather than read from configuration.
                firebirdOptions.CommandTimeout(30);
            });
            
            // Queries return untracked entities by default, so loaded entities are not
            // change-tracked unless a query or caller opts in, for example with AsTracking, Attach
            // or Update.
            options.UseQueryTrackingBehavior(QueryTrackingBehavior.NoTracking);
            options.EnableServiceProviderCaching(true);
            
            // The environment variable is read directly and compared exactly, so case matters. Any
            // other value, or an unset variable, leaves these options off.
            if (Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") == "Development")
            {
                // This lets parameter values and entity data appear in EF Core logs and exception
                // messages.
                options.EnableSensitiveDataLogging(true);
                options.EnableDetailedErrors(true);
            }
            
        }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);
        
        // Resolving DbContext returns the same scoped ConsumerDbContext instance, so services
        // asking for either type in one scope share its state.
        serviceDescriptors.AddScoped<DbContext>(provider => 
            provider.GetRequiredService<ConsumerDbContext>());
        
        // Each resolution builds a new, unopened FbConnection from the same connection string. The
        // container disposes it when the resolving scope ends.
        serviceDescriptors.AddTransient<IDbConnection>(fire => new FbConnection(connectionString));
        serviceDescriptors.AddTransient<ConfigureDapper>();
    }
    
    private static void AddToken(IServiceCollection serviceDescriptors, IConfiguration configuration)
    {
        // The factory runs when ITokenGenerator is first resolved in a scope and reads
        // configuration at that moment.
        serviceDescriptors.AddScoped<ITokenGenerator>(provider =>
        {
            // GetRequiredService throws InvalidOperationException if no IPermissionService is
            // registered.
            var permissionService = provider.GetRequiredService<IPermissionService>();
            // A missing key yields 0, so tokens would expire as they are issued. TokenGenerator
            // adds this value as days.
            var expirationTime = configuration.GetValue<uint>("Settings:Jwt:ExpiresDays");
            // This is null when the key is absent, and TokenGenerator then throws when it turns
            // the key into bytes.
            var signingKey = configuration.GetValue<string>("Settings:Jwt:SigningKey");
            
            return new TokenGenerator(expirationTime, signingKey, permissionService);
        });
    }
}
