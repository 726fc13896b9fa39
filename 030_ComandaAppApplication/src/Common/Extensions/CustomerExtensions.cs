/*
 * Maps customer requests and address lookups onto Contact and Address entities. CreateNewCustomer
 * builds a Contact with fixed defaults, and UpdateCustomerMainAddress copies an address into the
 * contact's flat fields. For address upserts, NormalizeAddressData turns a lookup into a trimmed,
 * upper-cased tuple. FindMatchingAddress uses that tuple to find the customer's existing address,
 * and UpdateExistingAddress overwrites a found one.
 */
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Entities.External;

namespace ComandaApp.Application.Common.Extensions
{
    public static class CustomerExtensions
    {
        public static void UpdateCustomerMainAddress(this Contact customer, Address mainAddress)
        {
            // The same Address instance is also appended to Addresses, so calling this twice with
            // one address adds it twice.
            customer.Address = mainAddress.Street;
            customer.ZipCode = mainAddress.ZipCode;
            customer.Number = mainAddress.Number;
            customer.City = mainAddress.City;
            customer.State = mainAddress.State;
            customer.Neighborhood = mainAddress.Neighborhood;
            customer.Addresses.Add(mainAddress);
        }    

        public static Contact CreateNewCustomer(this CreateCustomerRequest request)
        {
            // A missing email, postal code or number becomes an empty string, not null.
            var customerEntity = new Contact
            {
                Name = request.Name,
                MainPhone = request.Phone,
                Email = request.Email ?? System.String.Empty,
                ZipCode = request.PostalCode ?? System.String.Empty,
                Number = request.Number ?? System.String.Empty,
                BlockSaleAfterLimit = 'S',
                Reference = "Comanda Mobile",
                Complement = "Comanda Mobile",
                Type = "CF",
                InsertDate = System.DateTime.Now
            };

            return customerEntity;
        }

        #region Métodos de Serviço para UpsertAddressAsync

        public static (string street, string number, string city, string state, string zipCode, string neighborhood)
            NormalizeAddressData(this NormalizedAddress? address, string? number)
        {
            // A blank number becomes null instead of empty: " 12a " gives "12A" and "  " gives
            // null. Every other missing field gives an empty string.
            return (
                address?.Logradouro?.Trim().ToUpperInvariant() ?? string.Empty,
                string.IsNullOrWhiteSpace(number) ? null : number.Trim().ToUpperInvariant(),
                address?.Localidade?.Trim().ToUpperInvariant() ?? string.Empty,
                address?.Uf?.Trim().ToUpperInvariant() ?? string.Empty,
                address?.Cep?.Trim().ToUpperInvariant() ?? string.Empty,
                address?.Bairro?.Trim().ToUpperInvariant() ?? string.Empty
            );
        }

        public static Address? FindMatchingAddress(
            this List<Address> addressExisting,
            int customerId,
            (string street, string number, string city, string state, string zipCode, string neighborhood) normalizedData)
        {
            // Neighborhood is not compared, and the first address of this customer that passes all
            // five checks wins.
            return addressExisting
                .Where(x => x.ContactId == customerId)
                .FirstOrDefault(x =>
                    IsAddressFieldMatch(x.City, normalizedData.city) &&
                    IsAddressFieldMatch(x.ZipCode, normalizedData.zipCode) &&
                    IsAddressFieldMatch(x.State, normalizedData.state) &&
                    IsAddressFieldMatch(x.Street, normalizedData.street) &&
                    IsAddressFieldMatch(x.Number, normalizedData.number));
        }

        public static bool IsAddressFieldMatch(string? existingValue, string newValue)
        {
            // An empty or null new value matches anything, so a null number from
            // NormalizeAddressData never excludes an address.
            if (string.IsNullOrEmpty(newValue))
                return true;

            // Only the stored side is normalized here, because the new value arrives already
            // normalized; for example, stored " sp" matches "SP".
            var normalizedExisting = existingValue?.Trim().ToUpperInvariant() ?? string.Empty;
            return string.Equals(normalizedExisting, newValue, StringComparison.Ordinal);
        }

        public static void UpdateExistingAddress(this Address addressSelected, NormalizedAddress? addressCustomer, string? number)
        {
            // Raw lookup values, nulls included, are written here rather than the normalized
            // tuple, and Complement is updated even though it is never matched.
            addressSelected.Street = addressCustomer?.Logradouro;
            addressSelected.Number = number;
            addressSelected.Complement = addressCustomer?.Complemento;
            addressSelected.ZipCode = addressCustomer?.Cep;
            addressSelected.City = addressCustomer?.Localidade;
            addressSelected.State = addressCustomer?.Uf;
            addressSelected.Neighborhood = addressCustomer?.Bairro;
            addressSelected.UpdateDate = System.DateTime.Now;
        }

        #endregion
    }
}
