/*
 * Contract that takes a search string and returns a list of customer responses.
 */
using ComandaApp.Contracts.Responses.Customers;

namespace ComandaApp.Application.UseCases.Orders.Customers.Interfaces
{
    public interface ISearchCustomerUseCase
    {
        Task<List<SearchCustomerResponse>> SearchCustomer(string search);
    }
}
