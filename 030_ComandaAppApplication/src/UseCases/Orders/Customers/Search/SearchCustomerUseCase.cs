/*
 * Passes a free-text customer search straight to the customer service. As its type declares, the
 * returned list may contain null entries.
 */
using ComandaApp.Application.Services.Customers.Interfaces;
using ComandaApp.Contracts.Responses.Customers;

namespace ComandaApp.Application.UseCases.Orders.Customers.Search;

internal class SearchCustomerUseCase : ISearchCustomerUseCase
{
    private readonly ICustomerService _customerService;

    public SearchCustomerUseCase(ICustomerService customerService)
    {
        _customerService = customerService;
    }

    public async Task<List<SearchCustomerResponse?>> Execute(string search)
    {
        return await _customerService.SearchCustomer(search);
    }
}
