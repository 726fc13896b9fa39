/*
 * Affiliate fields on top of Response, so HasError and AddError apply beside the name, tax id,
 * website and status.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class AffiliateResponse : Response
    {
        public string Name { get; set; }
        public string TaxID { get; set; }
        public string Website { get; set; }
        public string Status { get; set; }
    }
}
