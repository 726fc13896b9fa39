/*
 * Response with a success flag and the resolved address, typed as the Merchants Address.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetReverseGeocodingResponse : Response
    {    
        public bool Success { get; set; }

        public global::MeldaNia.Provider.Models.Merchants.Address Data { get; set; }
    }
}
