using MeldaNia.Provider.Models.Merchants;

namespace MeldaNia.Provider.Models.Merchants
{
    /// <summary>
    /// Customer address that extends Address with contact data and optional manually set
    /// coordinates.
    /// </summary>
    public class MerchantCustomerAddress : Address
    {
        public long AddressId { get; set; }
        public string ContactName { get; set; }
        public bool IsMain { get; set; }

        /// <summary>
        /// Ponto de referência do endereço do cliente
        /// </summary>
        public string Reference { get; set; }
        
        /// <summary>
        /// Notas informadas sobre o endereço pelo cliente
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Nullable, so an address with no manual pin is told apart from one pinned at latitude 0.
        /// </summary>
        public double? ManualLatitude { get; set; }
        public double? ManualLongitude { get; set; }
    }
}
