/*
 * Plain data holder for an affiliate's name, tax id, website and status text.
 */
namespace Consumer.PaymentHub.Provider.Models
{
    public class Affiliate
    {
        public string Name { get; set; }

        public string TaxID { get; set; }

        public string Website { get; set; }

        public string Status { get; set; }
    }
}
