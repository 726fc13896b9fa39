/*
 * Contract that creates a customer from a request and returns the same response type that customer
 * search returns.
 */
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Contracts.Requests.Customers;

namespace ComandaApp.Application.UseCases.Orders.Customers.Interfaces
{
    public interface ICreateCustomerUseCase
    {
        Task<SearchCustomerResponse> CreateCustomer(CreateCustomerRequest request);
    }
}
