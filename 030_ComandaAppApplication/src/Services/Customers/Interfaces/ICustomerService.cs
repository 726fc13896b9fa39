/*
 * Inserts a customer from a request and returns a success flag with the contact, updates a contact
 * with a normalized address and number, and searches customers by text.
 */
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Entities.External;

namespace ComandaApp.Application.Services.Customers.Interfaces;

public interface ICustomerService
{
    Task<(bool IsSuccess, Contact? Customer)> InsertCustomer(CreateCustomerRequest request);

    Task<SearchCustomerResponse> UpdateCustomer(Contact customer, NormalizedAddress addressCustomer, string number);

    Task<List<SearchCustomerResponse>> SearchCustomer(string search);
}
