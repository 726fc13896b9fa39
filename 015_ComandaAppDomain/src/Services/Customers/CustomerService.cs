/*
 * Manages customer contacts and their addresses through separate read and write repositories,
 * committing through the unit of work. Inserting looks for an existing contact by main phone, then
 * by email, both with the "CF" value. It creates a contact only when neither lookup matches.
 * Updating normalizes the incoming address, then either updates a matching stored address or
 * creates a new one before saving. Searching maps the matching contacts to responses, replacing a
 * null email with an empty string.
 */
using ComandaApp.Domain.Common.Extensions;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Repositories.Customers;
using ComandaApp.Domain.Services.Customers.Interfaces;

namespace ComandaApp.Domain.Services.Customers;

public class CustomerService : ICustomerService
{
    private readonly IWriteOnlyContactRepository _writeOnlyContactRepository;
    private readonly IReadOnlyContactRepository _readOnlyContactRepository;
    private readonly IReadOnlyAdrressRepository _readOnlyAdrressRepository;
    private readonly IWriteOnlyAdrressRepository _writeOnlyAdrressRepository;
    private readonly IUnitOfWork _unitOfWork;

    public CustomerService(
        IWriteOnlyContactRepository writeOnlyContactRepository,
        IReadOnlyContactRepository readOnlyContactRepository,
        IReadOnlyAdrressRepository readOnlyAdrressRepository,
        IUnitOfWork unitOfWork,
        IWriteOnlyAdrressRepository writeOnlyAdrressRepository
    )
    {
        _writeOnlyContactRepository = writeOnlyContactRepository;
        _readOnlyContactRepository = readOnlyContactRepository;
        _readOnlyAdrressRepository = readOnlyAdrressRepository;
        _unitOfWork = unitOfWork;
        _writeOnlyAdrressRepository = writeOnlyAdrressRepository;
    }

    /// <summary>
    /// The flag is false when an existing contact was found and returned unchanged. It is true when
    /// a new contact was created and saved.
    /// </summary>
    public async Task<(bool isValidRecord, Contact customer)> InsertCustomer(CreateCustomerShortRequestDto request)
    {
        Contact? customer = await FindExistingCustomer(request);
        
        if (customer != null)
        {
            return (false, customer);
        }
        
        customer = request.CreateNewCustomer();
        await _writeOnlyContactRepository.Create(customer);
        await _unitOfWork.SaveChangesAsync();

        return (true, customer);
    }

    public async Task<SearchCustomerResponseDto> UpdateCustomer(
        Contact customer,
        Domain.Entities.External.NormalizedAddress? addressCustomer,
        string number)
    {
        // This loads all addresses, not only this customer's. FindMatchingAddress picks among them
        // using the customer Id, and CreateNewAddress reuses the same list to detect an existing
        // main address.
        List<Address> addrressExisting = await _readOnlyAdrressRepository.GetAddress();

        (string street, string number, string complement, string zipCode, string city, string state) normalizedData =
            addressCustomer.NormalizeAddressData(number);

        Address? existingMatchingAddress =
            addrressExisting.FindMatchingAddress(customer.Id, normalizedData);

        // A match is passed to UpdateExistingAddress; otherwise a new address is created. In
        // either case the single SaveChangesAsync below commits the work, including any contact
        // update made during creation.
        if (existingMatchingAddress != null)
        {
            existingMatchingAddress.UpdateExistingAddress(addressCustomer, normalizedData.number);
        }
        else
        {
            await CreateNewAddress(customer, addressCustomer!, normalizedData, addrressExisting);
        }

        await _unitOfWork.SaveChangesAsync();

        return new SearchCustomerResponseDto()
        {
            Id = customer.Id,
            Name = customer.Name,
            MainPhone = customer.MainPhone,
            Email = customer.Email ?? string.Empty,
        };
    }

    public async Task<List<SearchCustomerResponseDto>> SearchCustomer(string search)
    {
        List<Contact> customer = await _readOnlyContactRepository.SearchContactAsync(search);

        List<SearchCustomerResponseDto> responseDto = customer.Select(x => new SearchCustomerResponseDto()
        {
            Id = x.Id,
            Name = x.Name,
            MainPhone = x.MainPhone,
            Email = x.Email ?? string.Empty,
        }).ToList();

        return responseDto;
    }

    private async Task<Contact?> FindExistingCustomer(CreateCustomerShortRequestDto request)
    {
        Contact? customer = await _readOnlyContactRepository.GetContactByMainPhoneAsync(request.Phone, "CF");

        // Email is tried only when the phone lookup finds nothing and the request has a non-blank
        // email.
        if (customer == null && !string.IsNullOrWhiteSpace(request.Email))
        {
            customer = await _readOnlyContactRepository.GetContactByEmailAsync(request.Email, "CF");
        }

        return customer;
    }

    private async Task CreateNewAddress(
        Contact customer,
        Domain.Entities.External.NormalizedAddress addressCustomer,
        (string street, string number, string complement, string zipCode, string city, string state) normalizedData,
        List<Address> addressExisting)
    {
        // An address becomes main, described as "Principal", only when the customer has no main
        // address yet; later addresses get the other description. For example, a customer's first
        // address gets IsMain true, and the contact is updated to point at it.
        bool customerMaintAdrressExists = addressExisting.Any(x => x.IsMain && x.ContactId == customer.Id);

        Address newAddress = new Address
        {
            ContactId = customer.Id,
            Street = addressCustomer?.Logradouro,
            Number = normalizedData.number,
            Complement = addressCustomer?.Complemento,
            ZipCode = addressCustomer?.Cep,
            City = addressCustomer?.Localidade,
            State = addressCustomer?.Uf,
            Neighborhood = addressCustomer?.Bairro,
            InsertDate = DateTime.Now,
            IsMain = !customerMaintAdrressExists,
            Description = customerMaintAdrressExists ? "Outros - Cardápio QR-Code" : "Principal"
        };

        if (newAddress.IsMain)
        {
            customer.UpdateCustomerMainAddress(newAddress);
            _writeOnlyContactRepository.Update(customer);
        }

        // This only adds the address; the caller's SaveChangesAsync commits it.
        await _writeOnlyAdrressRepository.InsertAdrress(newAddress);
    }
}
