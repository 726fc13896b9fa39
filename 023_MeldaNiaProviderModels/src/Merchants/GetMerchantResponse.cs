/*
 * Holds a merchant's identity (a string Id, name, document and url) together with typed settings
 * for ordering method, customer auth scheme, category and item sorting, category view mode and
 * theme. Delivery, schedule, payment and integration settings arrive as nested configuration
 * objects rather than flat fields. Each of these objects has no initializer and is null when the
 * reply leaves it out.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    /// <summary>
    /// Dados do estabelecimento para edição, com cada grupo de configuração.
    /// </summary>
    public class GetMerchantResponse : Response
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }
        public string Url { get; set; }
        public MerchantOrderingMethod OrderingMethod { get; set; }
        public MerchantCustomerAuthScheme CustomerAuthScheme { get; set; }
        public MerchantCategoriesSortType CategoriesSortType { get; set; }
        public MerchantCategoriesViewMode CategoriesViewMode { get; set; }
        public MerchantItemsSortType ItemsSortType { get; set; }
        public MerchantTheme Theme { get; set; }
        public MerchantDeliveryConfiguration Delivery { get; set; }
        public MerchantScheduleConfiguration Schedule { get; set; }
        public MerchantPaymentConfiguration Payment { get; set; }
        public MerchantIntegrationsConfiguration Integrations { get; set; }
    }
}
