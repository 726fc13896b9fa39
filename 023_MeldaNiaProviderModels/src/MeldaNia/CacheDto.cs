/*
 * Plain pair of a URL and a merchant id, with no behavior.
 */
namespace MeldaNia.Provider.Models.MeldaNia
{ 
    public class CacheDto
    {
        public string Url { get; set; }
        public string MerchantId { get; set; }
    }
}
