/*
 * Acknowledges a polling package by posting its PollingPackageId as JSON. The id is assigned after
 * construction and stays null until then.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class SendPollingAckMerchantRequest : Request
    {
        public string PollingPackageId { get; set; }

        public SendPollingAckMerchantRequest(string accessToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);
        }
    }
}
