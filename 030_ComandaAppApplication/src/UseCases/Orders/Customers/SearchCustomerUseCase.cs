/*
 * Searches customers by a free-text term through the customer service and maps the results to
 * response objects. The term is passed on unchanged, so trimming and empty input are handled by
 * the service.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Orders.Customers.Interfaces;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Domain.Services.Customers.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ComandaApp.Application.UseCases.Orders.Customers;

internal class SearchCustomerUseCase : ISearchCustomerUseCase
{
    private readonly ICustomerService _customerService;

    public SearchCustomerUseCase(ICustomerService customerService)
    {
        _customerService = customerService;
    }

    public async Task<List<SearchCustomerResponse>> SearchCustomer(string search)
    {
        var searchCustomerResults = await _customerService.SearchCustomer(search);
        return searchCustomerResults.ToResponse();
    }
}
