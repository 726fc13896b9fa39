/*
 * Searches customers by a free-text string and returns a list of matches.
 */
using ComandaApp.Contracts.Responses.Customers;

namespace ComandaApp.Application.UseCases.Orders.Customers.Search;

public interface ISearchCustomerUseCase
{
    Task<List<SearchCustomerResponse>> Execute(
        string search);
}
