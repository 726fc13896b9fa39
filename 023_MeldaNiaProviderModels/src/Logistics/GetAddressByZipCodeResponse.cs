using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// Mesma forma da geocodificação reversa: Success e o endereço em Data.
    /// </summary>
    public class GetAddressByZipCodeResponse : Response
    {
        public bool Success { get; set; }

        public global::MeldaNia.Provider.Models.Merchants.Address Data { get; set; }
    }
}
