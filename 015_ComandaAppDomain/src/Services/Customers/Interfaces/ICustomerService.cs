/*
 * Customer service: inserting from a short request returns a validity flag with the contact,
 * updating applies a normalized address and a number, and search returns matching DTOs.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Customers.Interfaces;

public interface ICustomerService
{
    Task<(bool isValidRecord, Contact customer)> InsertCustomer(CreateCustomerShortRequestDto request);
    Task<SearchCustomerResponseDto> UpdateCustomer(Contact customer, NormalizedAddress addressCustomer, string number);
    Task<List<SearchCustomerResponseDto>> SearchCustomer(string search);
}
