/*
 * Creates a customer from a request and returns it as a search-style customer response.
 */
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Contracts.Responses.Customers;

namespace ComandaApp.Application.UseCases.Orders.Customers.Create;

public interface ICreateCustomerUseCase
{
    Task<SearchCustomerResponse> Execute(
        CreateCustomerRequest request);
}
