/*
 * Title and numeric status fields shared by every response model.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Response
{
    public class ResponseBase
    {
        public string title { get; set; }
        public int status { get; set; }
    }
}
