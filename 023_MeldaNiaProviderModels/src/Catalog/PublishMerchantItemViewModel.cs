/*
 * A merchant item extended with a text ErrorType, used in publish replies.
 */
namespace MeldaNia.Provider.Models.Catalog
{
    public class PublishMerchantItemViewModel : MerchantItem
    {
        public string ErrorType { get; set; }
    }
}
