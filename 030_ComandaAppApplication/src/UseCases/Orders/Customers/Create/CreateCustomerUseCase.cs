/*
 * Creates a customer after validating the request. If a postal code is given, it is first resolved
 * to a normalized address. The RepublicaVirtual service is tried first, and ViaCep is used only if
 * the first returns null. Neither service is called when no postal code is given. The customer is
 * inserted and then updated with the address and street number, and the update's result is
 * returned.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.Services.Customers.Interfaces;
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.ExternalServices;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Customers.Create;

public class CreateCustomerUseCase : ICreateCustomerUseCase
{
    private readonly ICustomerService _customerService;
    private readonly IViaCepService _viaCepService;
    private readonly IRepublicaVirtualService _republicaVirtualService;

    public CreateCustomerUseCase(ICustomerService customerService, IViaCepService viaCepService, IRepublicaVirtualService republicaVirtualService)
    {
        _customerService = customerService;
        _viaCepService = viaCepService;
        _republicaVirtualService = republicaVirtualService;
    }

    public async Task<SearchCustomerResponse> Execute(CreateCustomerRequest request)
    {
        // Validation runs first, so a bad request throws FluentValidation's ValidationException
        // before any lookup or insert.
        await ValidateAsync(request);

        NormalizedAddress? normalizedAddress = null;

        // With no postal code, normalizedAddress stays null and the customer is still created.
        if (!string.IsNullOrWhiteSpace(request.PostalCode))
        {
            var republicaAddress = await _republicaVirtualService.GetAddressByCepAsync(request.PostalCode);
            if (republicaAddress != null)
            {
                normalizedAddress = republicaAddress.ToNormalizedAddress();
                // Only the RepublicaVirtual result gets its Cep set from the request. The ViaCep
                // result keeps whatever its mapping produced.
                normalizedAddress.Cep = request.PostalCode;
            }
            else
            {
                var viaCepAddress = await _viaCepService.GetAddressByCepAsync(request.PostalCode);
                if (viaCepAddress != null)
                {
                    normalizedAddress = viaCepAddress.ToNormalizedAddress();
                }
            }

            // This throws before the insert, so no customer is stored when the postal code cannot
            // be resolved.
            if (normalizedAddress == null)
            {
                throw ConsumerException.NotFound(ResourceErrorMessages.ADDRESS_NOT_FOUND);
            }
        }

        // Only the second element of the tuple returned by InsertCustomer is used. It is the value
        // passed on to UpdateCustomer.
        var customer = (await _customerService.InsertCustomer(request)).Item2;
        return await _customerService.UpdateCustomer(customer, normalizedAddress, request.Number);
    }

    private static async Task ValidateAsync(CreateCustomerRequest request)
    {
        var validator = new CreateCustomerShortValidator();
        await validator.ValidateAndThrowAsync(request);
    }
}
