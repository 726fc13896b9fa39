using ComandaApp.Domain.Entities;
using ComandaApp.Infrastructure.Persistence.Extensions;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Persistence.Context
{
    /// <summary>
    /// Represents the dynamic database context for Consumer operations.
    /// </summary>
    public class ConsumerDbContext : DbContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConsumerDbContext"/> class.
        /// </summary>
        /// <param name="options">The options to be used by this <see cref="DbContext"/>.</param>
        public ConsumerDbContext(DbContextOptions<ConsumerDbContext> options)
            : base(options)
        { }

        #region Segurança
        /// <summary>
        /// Represents the Users table.
        /// </summary>
        public DbSet<User> Users { get; set; }
        /// <summary>
        /// Represents the Accesses table.
        /// </summary>
        public DbSet<Access> Accesses { get; set; }
        /// <summary>
        /// Represents the Permissions table.
        /// </summary>
        public DbSet<Permission> Permissions { get; set; }
        #endregion

        #region CRM
        /// <summary>
        /// Represents the Campaigns table.
        /// </summary>
        public DbSet<Campaign> Campaigns { get; set; }
        /// <summary>
        /// Represents the CampaignContacts table.
        /// </summary>
        public DbSet<CampaignContact> CampaignContacts { get; set; }
        /// <summary>
        /// Represents the CampaignStatements table.
        /// </summary>
        public DbSet<CampaignStatement> CampaignStatements { get; set; }
        /// <summary>
        /// Represents the CampaignPurchaseItems table.
        /// </summary>
        public DbSet<CampaignPurchaseItem> CampaignPurchaseItems { get; set; }
        /// <summary>
        /// Represents the CampaignExchangeItems table.
        /// </summary>
        public DbSet<CampaignExchangeItem> CampaignExchangeItems { get; set; }
        /// <summary>
        /// Represents the CrmCampaigns table.
        /// </summary>
        public DbSet<CrmCampaign> CrmCampaigns { get; set; }
        /// <summary>
        /// Represents the CrmCampaignClients table.
        /// </summary>
        public DbSet<CrmCampaignClient> CrmCampaignClients { get; set; }
        /// <summary>
        /// Represents the CrmCampaignSendings table.
        /// </summary>
        public DbSet<CrmCampaignSending> CrmCampaignSendings { get; set; }
        /// <summary>
        /// Represents the CrmCampaignTypes table.
        /// </summary>
        public DbSet<CrmCampaignType> CrmCampaignTypes { get; set; }
        /// <summary>
        /// Represents the CrmCampaignStatuses table.
        /// </summary>
        public DbSet<CrmCampaignStatus> CrmCampaignStatuses { get; set; }
        /// <summary>
        /// Represents the SendingChannels table.
        /// </summary>
        public DbSet<SendingChannel> SendingChannels { get; set; }
        /// <summary>
        /// Represents the CrmSegments table.
        /// </summary>
        public DbSet<CrmSegment> CrmSegments { get; set; }
        #endregion

        #region PESSOA
        /// <summary>
        /// Represents the Schedules table.
        /// </summary>
        public DbSet<Schedule> Schedules { get; set; }
        /// <summary>
        /// Represents the Contacts table.
        /// </summary>
        public DbSet<Contact> Contacts { get; set; }
        /// <summary>
        /// Represents the Addresses table.
        /// </summary>
        public DbSet<Address> Addresses { get; set; }
        /// <summary>
        /// Represents the ClientOrigins table.
        /// </summary>
        public DbSet<ClientOrigin> ClientOrigins { get; set; }
        /// <summary>
        /// Represents the ContactFunctions table.
        /// </summary>
        public DbSet<ContactFunction> ContactFunctions { get; set; }
        /// <summary>
        /// Represents the ContactTags table.
        /// </summary>
        public DbSet<ContactTag> ContactTags { get; set; }
        /// <summary>
        /// Represents the Functions table.
        /// </summary>
        public DbSet<Function> Functions { get; set; }
        /// <summary>
        /// Represents the Tags table.
        /// </summary>
        public DbSet<Tag> Tags { get; set; }
        /// <summary>
        /// Represents the Deliveryman table.
        /// </summary>
        public DbSet<Deliveryman> Deliverymen { get; set; }
        #endregion

        #region Ambiente
        /// <summary>
        /// Represents the Configs table.
        /// </summary>
        public DbSet<Config> Configs { get; set; }
        /// <summary>
        /// Represents the TableBlockeds table.
        /// </summary>
        public DbSet<TableBlocked> TableBlockeds { get; set; }
        /// <summary>
        /// Represents the Configurations table.
        /// </summary>
        public DbSet<Configuration> Configurations { get; set; }
        /// <summary>
        /// Represents the LocalConfigs table.
        /// </summary>
        public DbSet<LocalConfig> LocalConfigs { get; set; }
        /// <summary>
        /// Represents the MessageQueues table.
        /// </summary>
        public DbSet<MessageQueue> MessageQueues { get; set; }
        #endregion

        #region Entrega
        /// <summary>
        /// Represents the DeliveryFees table.
        /// </summary>
        public DbSet<DeliveryFee> DeliveryFees { get; set; }
        /// <summary>
        /// Represents the DeliveryFeeZipCodes table.
        /// </summary>
        public DbSet<DeliveryFeeZipCode> DeliveryFeeZipCodes { get; set; }
        /// <summary>
        /// Represents the DeliveryFeePolygons table.
        /// </summary>
        public DbSet<DeliveryFeePolygon> DeliveryFeePolygons { get; set; }
        /// <summary>
        /// Represents the DeliveryTypes table.
        /// </summary>
        public DbSet<DeliveryType> DeliveryTypes { get; set; }
        /// <summary>
        /// Represents the DeliveryGroups table.
        /// </summary>
        public DbSet<DeliveryGroup> DeliveryGroups { get; set; }
        #endregion

        #region Produto
        /// <summary>
        /// Represents the Products table.
        /// </summary>
        public DbSet<Product> Products { get; set; }
        /// <summary>
        /// Represents the ProductDetails table.
        /// </summary>
        public DbSet<ProductDetail> ProductDetails { get; set; }
        /// <summary>
        /// Represents the ProductDetailComplements table.
        /// </summary>
        public DbSet<ProductDetailComplement> ProductDetailComplements { get; set; }
        /// <summary>
        /// Represents the ProductSizes table.
        /// </summary>
        public DbSet<ProductSize> ProductSizes { get; set; }
        /// <summary>
        /// Represents the CustomizedProducts table.
        /// </summary>
        public DbSet<CustomizedProduct> CustomizedProducts { get; set; }
        /// <summary>
        /// Represents the ProductTags table.
        /// </summary>
        public DbSet<ProductTag> ProductTags { get; set; }
        /// <summary>
        /// Represents the TagObservations table.
        /// </summary>
        public DbSet<TagObservation> TagObservations { get; set; }
        /// <summary>
        /// Represents the TagComplements table.
        /// </summary>
        public DbSet<TagComplement> TagComplements { get; set; }
        /// <summary>
        /// Represents the Observations table.
        /// </summary>
        public DbSet<Observation> Observations { get; set; }
        /// <summary>
        /// Represents the Complements table.
        /// </summary>
        public DbSet<Complement> Complements { get; set; }
        /// <summary>
        /// Represents the ProductTypes table.
        /// </summary>
        public DbSet<ProductType> ProductTypes { get; set; }
        /// <summary>
        /// Represents the Kitchens table.
        /// </summary>
        public DbSet<Kitchen> Kitchens { get; set; }
        /// <summary>
        /// Represents the ProductionIndicators table.
        /// </summary>
        public DbSet<ProductionIndicator> ProductionIndicators { get; set; }
        /// <summary>
        /// Represents the CommercialUnits table.
        /// </summary>
        public DbSet<CommercialUnit> CommercialUnits { get; set; }
        /// <summary>
        /// Represents the ProductSheets table.
        /// </summary>
        public DbSet<ProductSheet> ProductSheets { get; set; }
        /// <summary>
        /// Represents the ComboItems table.
        /// </summary>
        public DbSet<ComboItem> ComboItems { get; set; }
        /// <summary>
        /// Represents the ComboItemOptions table.
        /// </summary>
        public DbSet<ComboItemOption> ComboItemOptions { get; set; }
        #endregion

        #region Pedido
        /// <summary>
        /// Represents the Orders table.
        /// </summary>
        public DbSet<Order> Orders { get; set; }
        /// <summary>
        /// Represents the OrderItems table.
        /// </summary>
        public DbSet<OrderItem> OrderItems { get; set; }
        /// <summary>
        /// Represents the OrderTables table.
        /// </summary>
        public DbSet<OrderTable> OrderTables { get; set; }
        /// <summary>
        /// Represents the OrderItemSheets table.
        /// </summary>
        public DbSet<OrderItemSheet> OrderItemSheets { get; set; }
        /// <summary>
        /// Represents the OrderOrigins table.
        /// </summary>
        public DbSet<OrderOrigin> OrderOrigins { get; set; }
        /// <summary>
        /// Represents the OrderItemTypes table.
        /// </summary>
        public DbSet<OrderItemType> OrderItemTypes { get; set; }
        /// <summary>
        /// Represents the OrderItemFiscals table.
        /// </summary>
        public DbSet<OrderItemFiscal> OrderItemFiscals { get; set; }
        /// <summary>
        /// Represents the OrderItemWizardOptions table.
        /// </summary>
        public DbSet<OrderItemWizardOption> OrderItemWizardOptions { get; set; }
        /// <summary>
        /// Represents the OrderItemPromotions table.
        /// </summary>
        public DbSet<OrderItemPromotion> OrderItemPromotions { get; set; }
        /// <summary>
        /// Represents the OrderItemTransfers table.
        /// </summary>
        public DbSet<OrderItemTransfer> OrderItemTransfers { get; set; }
        /// <summary>
        /// Represents the Deliveries table.
        /// </summary>
        public DbSet<Delivery> Deliveries { get; set; }
        /// <summary>
        /// Represents the DigitalMenuOrders table.
        /// </summary>
        public DbSet<DigitalMenuOrder> DigitalMenuOrders { get; set; }
        /// <summary>
        /// Represents the OrderDeliveryGroups table.
        /// </summary>
        public DbSet<OrderDeliveryGroup> OrderDeliveryGroups { get; set; }
        /// <summary>
        /// Represents the OrderPasswords table.
        /// </summary>
        public DbSet<OrderPassword> OrderPasswords { get; set; } 
        #endregion

        #region Assistente
        /// <summary>
        /// Represents the Wizards table.
        /// </summary>
        public DbSet<Wizard> Wizards { get; set; }
        /// <summary>
        /// Represents the WizardQuestions table.
        /// </summary>
        public DbSet<WizardQuestion> WizardQuestions { get; set; }
        /// <summary>
        /// Represents the WizardOptions table.
        /// </summary>
        public DbSet<WizardOption> WizardOptions { get; set; }
        /// <summary>
        /// Represents the ProductDetailWizards table.
        /// </summary>
        public DbSet<ProductDetailWizard> ProductDetailWizards { get; set; }
        #endregion

        #region Financeiro
        /// <summary>
        /// Represents the Payments table.
        /// </summary>
        public DbSet<Payment> Payments { get; set; }
        /// <summary>
        /// Represents the ExpectedPayments table.
        /// </summary>
        public DbSet<ExpectedPayment> ExpectedPayments { get; set; }
        /// <summary>
        /// Represents the PaymentMethods table.
        /// </summary>
        public DbSet<PaymentMethod> PaymentMethods { get; set; }
        /// <summary>
        /// Represents the PaymentMethodTerms table.
        /// </summary>
        public DbSet<PaymentMethodTerm> PaymentMethodTerms { get; set; }
        /// <summary>
        /// Represents the CardOperators table.
        /// </summary>
        public DbSet<CardOperator> CardOperators { get; set; }
        /// <summary>
        /// Represents the CardCredentials table.
        /// </summary>
        public DbSet<CardCredential> CardCredentials { get; set; }
        /// <summary>
        /// Represents the Pos table.
        /// </summary>
        public DbSet<Pos> Pos { get; set; }
        /// <summary>
        /// Represents the FiscalPaymentRequests table.
        /// </summary>
        public DbSet<FiscalPaymentRequest> FiscalPaymentRequests { get; set; }
        /// <summary>
        /// Represents the PaymentMeans table.
        /// </summary>
        public DbSet<PaymentMeans> PaymentMeans { get; set; }
        /// <summary>
        /// Represents the PartialPayments table.
        /// </summary>
        public DbSet<PartialPayment> PartialPayments { get; set; }
        /// <summary>
        /// Represents the Stations table.
        /// </summary>
        public DbSet<Station> Stations { get; set; }
        /// <summary>
        /// Represents the InvoiceSeries table.
        /// </summary>
        public DbSet<InvoiceSeries> InvoiceSeries { get; set; }
        /// <summary>
        /// Represents the CashRegisters table.
        /// </summary>
        public DbSet<CashRegister> CashRegisters { get; set; }
        /// <summary>
        /// Represents the CashRegisterOperations table.
        /// </summary>
        public DbSet<CashRegisterOperation> CashRegisterOperations { get; set; }
        /// <summary>
        /// Represents the AccountsPayable table.
        /// </summary>
        public DbSet<AccountsPayable> AccountsPayable { get; set; }
        /// <summary>
        /// Represents the AccountCategories table.
        /// </summary>
        public DbSet<AccountCategory> AccountCategories { get; set; }
        /// <summary>
        /// Represents the BankAccounts table.
        /// </summary>
        public DbSet<BankAccount> BankAccounts { get; set; }
        /// <summary>
        /// Represents the CurrentAccounts table.
        /// </summary>
        public DbSet<CurrentAccount> CurrentAccounts { get; set; }
        /// <summary>
        /// Represents the Suppliers table.
        /// </summary>
        public DbSet<Supplier> Suppliers { get; set; }
        /// <summary>
        /// Represents the DreGroups table.
        /// </summary>
        public DbSet<DreGroup> DreGroups { get; set; }
        #endregion

        #region Promoção
        /// <summary>
        /// Represents the Promotions table.
        /// </summary>
        public DbSet<Promotion> Promotions { get; set; }
        /// <summary>
        /// Represents the PromotionSchedules table.
        /// </summary>
        public DbSet<PromotionSchedule> PromotionSchedules { get; set; }
        /// <summary>
        /// Represents the PromotionProductDetails table.
        /// </summary>
        public DbSet<PromotionProductDetail> PromotionProductDetails { get; set; }
        #endregion

        #region Cupom
        /// <summary>
        /// Represents the Coupons table.
        /// </summary>
        public DbSet<Coupon> Coupons { get; set; }
        /// <summary>
        /// Represents the CouponSchedules table.
        /// </summary>
        public DbSet<CouponSchedule> CouponSchedules { get; set; }
        /// <summary>
        /// Represents the CouponProductDetails table.
        /// </summary>
        public DbSet<CouponProductDetail> CouponProductDetails { get; set; }
        #endregion

        #region Estoque
        /// <summary>
        /// Represents the StockMovements table.
        /// </summary>
        public DbSet<StockMovement> StockMovements { get; set; }
        #endregion

        #region Fiscal
        /// <summary>
        /// Represents the config nfce table.
        /// </summary>
        public DbSet<ConfigNfce> ConfigNfces { get; set; }
        /// <summary>
        /// Represents the tax_regime table.
        /// </summary>
        public DbSet<TaxRegime> TaxRegimes { get; set; }
        /// <summary>
        /// Represents the sat_version table.
        /// </summary>
        public DbSet<SatVersion> SatVersions { get; set; }
        #endregion

        /// <summary>
        /// Configures the model that was discovered by convention from the entity types. 
        /// </summary>
        /// <param name="modelBuilder">The builder being used to construct the model for this context.</param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base configuration runs first so the calls below override the conventions it
            // sets up instead of being overridden by them.
            base.OnModelCreating(modelBuilder);

            // These extension calls each change the shared model builder; later calls can override
            // settings from earlier ones for the same property, so keep this order when adding
            // steps.
            modelBuilder.ConfigureChar();

            modelBuilder.ConfigureDefault();

            modelBuilder.Relationships();

            modelBuilder.Indices();

            // Precision settings run last, after keys, relationships and indices are in place.
            modelBuilder.ConfigurePrecisions();
        }
    }
}
