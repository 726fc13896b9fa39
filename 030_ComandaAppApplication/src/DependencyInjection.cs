/*
 * Registers the application layer's use cases and services with the Microsoft dependency injection
 * container through one extension method, which adds use cases first and services second. Almost
 * every type is scoped, so each request scope gets its own instance, shared by everything else
 * resolved in that scope. The log directory resolver and the cache service are singletons that
 * live for the whole application. Several use cases take services registered here in their
 * constructors, so both halves must be added before anything is resolved.
 */
using ComandaApp.Application.Services.Authentication.Login;
using ComandaApp.Application.Services.Base;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Application.Services.CashRegister;
using ComandaApp.Application.Services.Catalog;
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Application.Services.Customers;
using ComandaApp.Application.Services.Customers.Interfaces;
using ComandaApp.Application.Services.Orders.ChangeOrderStatus;
using ComandaApp.Application.Services.Orders.CloneItem;
using ComandaApp.Application.Services.Orders.CreateAndInsert;
using ComandaApp.Application.Services.Orders.CreateAndInsert.Helpers;
using ComandaApp.Application.Services.Orders.FeesDiscounts;
using ComandaApp.Application.Services.Orders.FinishOrder;
using ComandaApp.Application.Services.Orders.GetDetails;
using ComandaApp.Application.Services.Orders.RecentItems;
using ComandaApp.Application.Services.Payments;
using ComandaApp.Application.Services.Print;
using ComandaApp.Application.Services.Promotions;
using ComandaApp.Application.Services.Rewards;
using ComandaApp.Application.Services.Tables;
using ComandaApp.Application.Services.Users;
using ComandaApp.Domain.Security.Permission;
using ComandaApp.Application.UseCases.Authentication;
using ComandaApp.Application.UseCases.Cache;
using ComandaApp.Domain.Services.Cache;
using ComandaApp.Domain.Services.Cache.Interfaces;
using ComandaApp.Application.UseCases.CashRegister.Close;
using ComandaApp.Application.UseCases.CashRegister.Current;
using ComandaApp.Application.UseCases.CashRegister.Movements;
using ComandaApp.Application.UseCases.CashRegister.Open;
using ComandaApp.Application.UseCases.Catalog.Categories;
using ComandaApp.Application.UseCases.Catalog.Products;
using ComandaApp.Application.UseCases.Catalog.Products.Flavors;
using ComandaApp.Application.UseCases.Catalog.Products.Images;
using ComandaApp.Application.UseCases.Catalog.Products.ProductDetails;
using ComandaApp.Application.UseCases.Orders.Customers.Create;
using ComandaApp.Application.UseCases.Orders.Customers.Search;
using ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;
using ComandaApp.Application.UseCases.Orders.Management.CloneItem;
using ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;
using ComandaApp.Application.UseCases.Orders.Management.Details;
using ComandaApp.Application.UseCases.Orders.Management.Finish;
using ComandaApp.Application.UseCases.Orders.Management.RecentItems;
using ComandaApp.Application.UseCases.Orders.Management.UpdateTable;
using ComandaApp.Application.UseCases.Orders.SameTable;
using ComandaApp.Application.UseCases.Payments;
using ComandaApp.Application.UseCases.Payments.Create;
using ComandaApp.Application.UseCases.Payments.Delete;
using ComandaApp.Application.UseCases.Payments.OrderPayments;
using ComandaApp.Application.UseCases.Payments.Types;
using ComandaApp.Application.UseCases.Print;
using ComandaApp.Application.UseCases.Fiscal;
using ComandaApp.Application.UseCases.Tables.Availables;
using ComandaApp.Application.UseCases.Tables.Opens;
using ComandaApp.Application.UseCases.Tables.TableDetails;
using ComandaApp.Application.UseCases.Tables.UpdateStatus;
using ComandaApp.Application.UseCases.Users;
using ComandaApp.Application.Common.Logging;
using ComandaApp.Application.UseCases.Payments.CommonLogs;
using Microsoft.Extensions.DependencyInjection;

namespace ComandaApp.Application
{
    /// <summary>
    /// Static so that AddApplicationServices can be called as an extension method on
    /// IServiceCollection during startup.
    /// </summary>
    public static class DependencyInjection
    {
        /// <summary>
        /// Entry point for the host: it only adds service descriptors, so nothing is built or
        /// resolved here. The order of the two calls matters only when a service type is registered
        /// more than once, because for a single resolve the container uses the last registration.
        /// Enumerable resolution returns every registration.
        /// </summary>
        public static void AddApplicationServices(this IServiceCollection services)
        {
            AddUseCases(services);
            AddServices(services);
        }

        /// <summary>
        /// Registration order inside this method does not affect resolution, because constructor
        /// dependencies are matched by type only when an instance is requested, not when it is
        /// added.
        /// </summary>
        private static void AddServices(IServiceCollection services)
        {
            // Helpers are registered as concrete classes with no interface, so consumers must
            // inject the class itself. Being scoped, one helper instance is shared by every
            // service in the same request scope, so any state a helper kept would be visible to
            // all of them.
            services.AddScoped<CalculationsHelper>();
            services.AddScoped<ChildItemProcessingHelper>();
            services.AddScoped<ComplementProcessingHelper>();
            services.AddScoped<CustomizedProductHelper>();
            services.AddScoped<ComboCalculationsHelper>();
            services.AddScoped<ComboProcessingHelper>();
            services.AddScoped<ItemCreationHelper>();
            services.AddScoped<ItemProcessingHelper>();
            services.AddScoped<OrderCalculationHelper>();
            services.AddScoped<PasswordHelper>();
            services.AddScoped<ProductNameHelper>();
            services.AddScoped<PromotionHelper>();
            services.AddScoped<StockMovementHelper>();
            services.AddScoped<TagHelper>();
            services.AddScoped<ValidationHelper>();
            services.AddScoped<WizardOptionHelper>();

            // Each interface maps to one implementation, so consumers depend only on the interface
            // and swapping an implementation means changing just this mapping.
            services.AddScoped<IAuthService, AuthService>();
            services.AddScoped<IPermissionService, PermissionService>();
            services.AddScoped<ICustomerService, CustomerService>();
            services.AddScoped<IConfigurationService, ConfigurationService>();
            services.AddScoped<IMessageQueueService, MessageQueueService>();
            services.AddScoped<ISystemConfigurationService, SystemConfigurationService>();
            services.AddScoped<ISystemValidatorService, SystemValidatorService>();
            // As a singleton this resolver is created once and reused for the application's
            // lifetime. It must not take scoped dependencies, or it would hold one scope's
            // instance; under scope validation the container throws instead.
            services.AddSingleton<ILogDirectoryResolver, LogDirectoryResolver>();
            // One cache for the whole API: CacheService keeps its own key list beside IMemoryCache.
            services.AddMemoryCache();
            // CacheService is a singleton so its key list lives as long as the IMemoryCache added
            // above, which is also a singleton. If this were scoped, each request would start with
            // an empty key list while the cached entries stayed shared, and the two would drift
            // apart.
            services.AddSingleton<ICacheService, CacheService>();
            // The services from here on are scoped: one instance per request scope, disposed with
            // the scope when the type is disposable.
            services.AddScoped<ICashRegisterService, CashRegisterService>();
            services.AddScoped<ICategoryService, CategoryService>();
            services.AddScoped<IProductService, ProductService>();
            services.AddScoped<IRewardService, RewardService>();
            services.AddScoped<ICreateAndInsertService, CreateAndInsertService>();
            services.AddScoped<ICloneOrderItemService, CloneOrderItemService>();
            services.AddScoped<IChangeOrderStatusService, ChangeOrderStatusService>();
            services.AddScoped<IFinishOrderService, FinishOrderService>();
            services.AddScoped<IGetDetailsOrderService, GetDetailsOrderService>();
            services.AddScoped<IRecentItemsService, RecentItemsService>();
            services.AddScoped<IGetOrderDetailsUseCase, GetOrderDetailsUseCase>();
            services.AddScoped<IOrderFeesDiscountsService, OrderFeesDiscountsService>();
            services.AddScoped<IPaymentService, PaymentService>();
            services.AddScoped<IGetOrderPrintTextService, GetOrderPrintTextService>();
            services.AddScoped<IGetConsumptionFormsPrintTextService, GetConsumptionFormsPrintTextService>();

            services.AddScoped<IGetConsumptionFormsStatusService, GetConsumptionFormsStatusService>();
            services.AddScoped<IPromotionService, PromotionService>();
            services.AddScoped<ITableService, TableService>();
            services.AddScoped<IUserService, UserService>();
        }
        

        /// <summary>
        /// Public, unlike AddServices, so it can be called on its own. A use case whose service
        /// dependency was never registered then fails with an InvalidOperationException when it is
        /// resolved, not when it is added.
        /// </summary>
        public static void AddUseCases(IServiceCollection services)
        {
            // Use cases are scoped as well, so within a request they receive the same scoped
            // service and helper instances as any other consumer in that scope.
            services.AddScoped<ILoginUseCase, LoginUseCase>();
            services.AddScoped<IAuthorizeAdminUseCase, AuthorizeAdminUseCase>();
            services.AddScoped<IGetCategoriesUseCase, GetCategoriesUseCase>();
            services.AddScoped<IGetCategoriesWithProductsUseCase, GetCategoriesWithProductsUseCase>();
            services.AddScoped<IGetProductsUseCase, GetProductsUseCase>();
            services.AddScoped<IGetProductDetailsUseCase, GetProductDetailsUseCase>();
            services.AddScoped<IGetProductImageUseCase, GetProductImageUseCase>();
            services.AddScoped<IGetFlavorCustomizationUseCase, GetFlavorCustomizationUseCase>();
            services.AddScoped<ICreateAndInsertUseCase, CreateAndInsertUseCase>();
            services.AddScoped<IGetAvailableTablesUseCase, GetAvailableTablesUseCase>();
            services.AddScoped<IGetOpenTablesUseCase, GetOpenTablesUseCase>();
            services.AddScoped<IGetOrderDetailsByTableUseCase, GetOrderDetailsByTableUseCase>();
            services.AddScoped<IUpdateTableStatusUseCase, UpdateTableStatusUseCase>();
            services.AddScoped<IGetOrderDetailsUseCase, GetOrderDetailsUseCase>();
            services.AddScoped<IGetRecentItemsUseCase, GetRecentItemsUseCase>();
            services.AddScoped<IFinishOrderUseCase, FinishOrderUseCase>();
            services.AddScoped<ICloneOrderItemUseCase, CloneOrderItemUseCase>();
            services.AddScoped<IUpdateOrderTableUseCase, UpdateOrderTableUseCase>();
            services.AddScoped<IGetOrdersSameTableUseCase, GetOrdersSameTableUseCase>();
            services.AddScoped<IGetOrderFeesDiscountsUseCase, GetOrderFeesDiscountsUseCase>();
            services.AddScoped<IUpdateOrderFeesDiscountsUseCase, UpdateOrderFeesDiscountsUseCase>();
            services.AddScoped<IGetCurrentCashRegisterUseCase, GetCurrentCashRegisterUseCase>();
            services.AddScoped<IOpenCashRegisterUseCase, OpenCashRegisterUseCase>();
            services.AddScoped<ICloseCashRegisterUseCase, CloseCashRegisterUseCase>();
            services.AddScoped<IGetCashRegisterMovementsUseCase, GetCashRegisterMovementsUseCase>();
            services.AddScoped<IGetOrderPrintTextUseCase, GetOrderPrintTextUseCase>();
            services.AddScoped<IGetConsumptionFormsPrintTextUseCase, GetConsumptionFormsPrintTextUseCase>();
            services.AddScoped<IGetConsumptionFormsStatusUseCase, GetConsumptionFormsStatusUseCase>();
            services.AddScoped<IReprintConsumptionFormsPrintTextUseCase, ReprintConsumptionFormsPrintTextUseCase>();
            services.AddScoped<IGetFiscalActiveUseCase, GetFiscalActiveUseCase>();
            // Registered by its concrete type only, so callers must ask the container for
            // ClearCacheUseCase itself; requesting an interface for it would not resolve.
            services.AddScoped<ClearCacheUseCase>();
            services.AddScoped<ICreateCustomerUseCase, CreateCustomerUseCase>();
            services.AddScoped<ISearchCustomerUseCase, SearchCustomerUseCase>();
            services.AddScoped<ICreatePaymentUseCase, CreatePaymentUseCase>();
            services.AddScoped<IGetPaymentTypesUseCase, GetPaymentTypesUseCase>();
            services.AddScoped<IGetOrderPaymentsUseCase, GetOrderPaymentsUseCase>();
            services.AddScoped<IDeletePaymentUseCase, DeletePaymentUseCase>();
            services.AddScoped<IPaymentLogsUseCase, PaymentLogsUseCase>();
            services.AddScoped<IGetUsersUseCase, GetUsersUseCase>();
        }
    }
}
