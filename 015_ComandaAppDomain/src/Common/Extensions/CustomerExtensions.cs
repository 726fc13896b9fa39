/*
 * Helpers that create and update customer (Contact) records and their stored addresses.
 * NormalizeAddressData turns a looked-up address into a trimmed, upper-cased tuple, and
 * FindMatchingAddress compares that tuple against the customer's existing addresses. Stored fields
 * get the same trim and upper-case inside IsAddressFieldMatch, so the tuple must be normalized
 * before it is passed in. A match can then be overwritten field by field with
 * UpdateExistingAddress, while UpdateCustomerMainAddress copies an address onto the contact's own
 * flat address fields.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.Models.Requests;

namespace ComandaApp.Domain.Common.Extensions
{
    public static class CustomerExtensions
    {
        public static void UpdateCustomerMainAddress(this Contact customer, Address mainAddress)
        {
            // Copies the address into the contact's flat fields and also appends it to Addresses;
            // it does not check whether that address is already in the collection.
            customer.Address = mainAddress.Street;
            customer.ZipCode = mainAddress.ZipCode;
            customer.Number = mainAddress.Number;
            customer.City = mainAddress.City;
            customer.State = mainAddress.State;
            customer.Neighborhood = mainAddress.Neighborhood;
            customer.Addresses.Add(mainAddress);
        }

        public static Contact CreateNewCustomer(this CreateCustomerShortRequestDto request)
        {
            // Name and Phone are copied as given, while a null Email, PostalCode or Number becomes
            // an empty string; the remaining fields are fixed values, and InsertDate uses local
            // time.
            return new Contact
            {
                Name = request.Name,
                MainPhone = request.Phone,
                Email = request.Email ?? string.Empty,
                ZipCode = request.PostalCode ?? string.Empty,
                Number = request.Number ?? string.Empty,
                BlockSaleAfterLimit = 'S',
                Reference = "Comanda Mobile",
                Complement = "Comanda Mobile",
                Type = "CF",
                InsertDate = DateTime.Now
            };
        }

        /// <summary>
        /// Normalizes address data for comparison
        /// </summary>
        public static (string street, string? number, string city, string state, string zipCode, string neighborhood)
            NormalizeAddressData(this NormalizedAddress? address, string number)
        {
            // The number comes from the parameter, not from the address, and a blank number
            // becomes null; any missing address part becomes an empty string, and both act as
            // wildcards in IsAddressFieldMatch. Example: address null, number " 12a " gives ("",
            // "12A", "", "", "", "").
            return (
                address?.Logradouro?.Trim().ToUpperInvariant() ?? string.Empty,
                string.IsNullOrWhiteSpace(number) ? null : number.Trim().ToUpperInvariant(),
                address?.Localidade?.Trim().ToUpperInvariant() ?? string.Empty,
                address?.Uf?.Trim().ToUpperInvariant() ?? string.Empty,
                address?.Cep?.Trim().ToUpperInvariant() ?? string.Empty,
                address?.Bairro?.Trim().ToUpperInvariant() ?? string.Empty
            );
        }

        /// <summary>
        /// Finds a matching address based on normalized address data
        /// </summary>
        public static Address? FindMatchingAddress(
            this List<Address> addressExisting, 
            int customerId,
            (string street, string? number, string city, string state, string zipCode, string neighborhood) normalizedData)
        {
            // Only addresses of the given customer are searched, and the first one matching city,
            // zip code, state, street and number wins; neighborhood is carried in the tuple but
            // not compared, and null is returned when nothing matches.
            return addressExisting
                .Where(x => x.ContactId == customerId)
                .FirstOrDefault(x =>
                    IsAddressFieldMatch(x.City, normalizedData.city) &&
                    IsAddressFieldMatch(x.ZipCode, normalizedData.zipCode) &&
                    IsAddressFieldMatch(x.State, normalizedData.state) &&
                    IsAddressFieldMatch(x.Street, normalizedData.street) &&
                    IsAddressFieldMatch(x.Number, normalizedData.number));
        }

        /// <summary>
        /// Checks if address field matches (case-insensitive and null-safe)
        /// </summary>
        public static bool IsAddressFieldMatch(string? existingValue, string? newValue)
        {
            // An empty or null new value matches anything. Otherwise only the stored side is
            // trimmed and upper-cased before an ordinal compare, so the new value must already be
            // normalized: stored " sp " matches "SP", but stored "sp" does not match "sp".
            return string.IsNullOrEmpty(newValue) || 
                   string.Equals(existingValue?.Trim().ToUpperInvariant() ?? string.Empty, newValue, StringComparison.Ordinal);
        }

        /// <summary>
        /// Updates existing address with new data
        /// </summary>
        public static void UpdateExistingAddress(this Address addressSelected, NormalizedAddress? addressCustomer, string number)
        {
            // Raw, non-normalized values are stored here; a null address clears every field except
            // Number and UpdateDate.
            addressSelected.Street = addressCustomer?.Logradouro;
            addressSelected.Number = number;
            addressSelected.Complement = addressCustomer?.Complemento;
            addressSelected.ZipCode = addressCustomer?.Cep;
            addressSelected.City = addressCustomer?.Localidade;
            addressSelected.State = addressCustomer?.Uf;
            addressSelected.Neighborhood = addressCustomer?.Bairro;
            addressSelected.UpdateDate = DateTime.Now;
        }
    }
}
