/*
 * Registers customers, searches them, and records an address for a customer, using contact and
 * address repositories that share one unit of work. Inserting first looks for an existing customer
 * by main phone and then by email, and creates one only when neither matches. Recording an address
 * normalizes it, then either updates a matching address of the same customer or adds a new one.
 * Each write method ends with a single SaveChangesAsync, so its repository changes are saved
 * together.
 */
using ComandaApp.Application.Common.Extensions;
using ComandaApp.Application.Services.Customers.Interfaces;
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Exception;

namespace ComandaApp.Application.Services.Customers
{
    public class CustomerService : ICustomerService
    {
        private readonly IWriteOnlyContactRepository _writeOnlyContactRepository;
        private readonly IReadOnlyContactRepository _readOnlyContactRepository;
        private readonly IReadOnlyAdrressRepository _readOnlyAdrressRepository;
        private readonly IWriteOnlyAdrressRepository _writeOnlyAdrressRepository;
        private readonly IUnitOfWork _unitOfWork;

        public CustomerService(IWriteOnlyContactRepository writeOnlyContactRepository,
                              IReadOnlyContactRepository readOnlyContactRepository,
                              IReadOnlyAdrressRepository readOnlyAdrressRepository,
                              IUnitOfWork unitOfWork, IWriteOnlyAdrressRepository writeOnlyAdrressRepository)
        {
            _writeOnlyContactRepository = writeOnlyContactRepository;
            _readOnlyContactRepository = readOnlyContactRepository;
            _readOnlyAdrressRepository = readOnlyAdrressRepository;
            _unitOfWork = unitOfWork;
            _writeOnlyAdrressRepository = writeOnlyAdrressRepository;
        }

        /// <summary>
        /// When a match exists, returns (false, existingContact) without writing anything, so
        /// callers can tell a new customer from a reused one. Otherwise it builds the contact from
        /// the request, saves it, and returns (true, newContact).
        /// </summary>
        public async Task<(bool IsSuccess, Contact? Customer)> InsertCustomer(CreateCustomerRequest request)
        {
            var customer = await FindExistingCustomer(request);

            if (customer is not null)
            {
                return (false, customer);
            }

            customer = request.CreateNewCustomer();

            await _writeOnlyContactRepository.Create(customer);
            await _unitOfWork.SaveChangesAsync();

            return (true, customer);
        }

        /// <summary>
        /// Loads the address list, normalizes the incoming address together with the given number,
        /// and looks for an address of this customer that matches the normalized data. A match is
        /// updated in place; otherwise a new address is added. The one SaveChangesAsync below
        /// commits both the address and any contact change made by CreateNewAddress.
        /// </summary>
        public async Task<SearchCustomerResponse> UpdateCustomer(Contact customer, NormalizedAddress addressCustomer, string number)
        {
            var addressExisting = await _readOnlyAdrressRepository.GetAddress();
            var normalizedData = addressCustomer.NormalizeAddressData(number);
            var existingAddress = addressExisting.FindMatchingAddress(customer.Id, normalizedData);

            if (existingAddress is not null)
            {
                existingAddress.UpdateExistingAddress(addressCustomer, normalizedData.number);
            }
            else
            {
                await CreateNewAddress(customer, addressCustomer, normalizedData, addressExisting);
            }

            await _unitOfWork.SaveChangesAsync();

            // A null email is returned as an empty string, the same mapping SearchCustomer uses.
            return new SearchCustomerResponse
            {
                Id = customer.Id,
                Name = customer.Name,
                Phone = customer.MainPhone,
                Email = customer.Email ?? string.Empty
            };
        }

        public async Task<List<SearchCustomerResponse>> SearchCustomer(string search)
        {
            var customers = await _readOnlyContactRepository.SearchContactAsync(search);

            return customers.Select(x => new SearchCustomerResponse
            {
                Id = x.Id,
                Name = x.Name,
                Phone = x.MainPhone,
                Email = x.Email ?? string.Empty
            }).ToList();
        }

        /// <summary>
        /// Phone is tried first. The email lookup runs only when the phone finds nobody and the
        /// request carries a non-blank email, so a phone match wins even if the email belongs to
        /// another contact. Both lookups pass the same "CF" argument.
        /// </summary>
        private async Task<Contact?> FindExistingCustomer(CreateCustomerRequest request)
        {
            var customer = await _readOnlyContactRepository.GetContactByMainPhoneAsync(request.Phone, "CF");

            if (customer is null && !string.IsNullOrWhiteSpace(request.Email))
            {
                customer = await _readOnlyContactRepository.GetContactByEmailAsync(request.Email, "CF");
            }

            return customer;
        }

        /// <summary>
        /// Builds the address from the raw looked-up fields, except Number, which takes the
        /// normalized value. It does not save; the caller's SaveChangesAsync commits the insert.
        /// </summary>
        private async Task CreateNewAddress(Contact customer, NormalizedAddress addressCustomer,
                                          (string NormalizedStreet, string? NormalizedNumber, string NormalizedComplement,
                                           string NormalizedZipCode, string NormalizedCity, string NormalizedState) normalizedData,
                                          List<Address> addressExisting)
        {
            // Main status depends only on this customer's addresses in the list the caller already
            // loaded, so no extra query is made. The first address a customer gets becomes main
            // and is described "Principal"; later ones are not main and get the other fixed
            // description.
            var hasMainAddress = addressExisting.Any(x => x.IsMain && x.ContactId == customer.Id);
           
            var newAddress = new Address
            {
                ContactId = customer.Id,
                Street = addressCustomer?.Logradouro,
                Number = normalizedData.NormalizedNumber,
                Complement = addressCustomer?.Complemento,
                ZipCode = addressCustomer?.Cep,
                City = addressCustomer?.Localidade,
                State = addressCustomer?.Uf,
                Neighborhood = addressCustomer?.Bairro,
                InsertDate = DateTime.Now,
                IsMain = !hasMainAddress,
                Description = hasMainAddress ? "Outros - Cardápio QR-Code" : "Principal"
            };

            // When the new address is main, the contact is pointed at it and marked for update
            // before the insert. This lets the same save in UpdateCustomer commit both changes.
            if (newAddress.IsMain)
            {
                customer.UpdateCustomerMainAddress(newAddress);
                _writeOnlyContactRepository.Update(customer);
            }

            await _writeOnlyAdrressRepository.InsertAdrress(newAddress);
        }
    }
}
