/*
 * Creates a customer from a request and returns it as a search response. The request is validated
 * first and then mapped to a domain request. When a postal code is present, the address is looked
 * up through `_republicaVirtualService` first and through `_viaCepService` only if that returns
 * null. If neither service returns an address, the method throws not-found. The customer is then
 * inserted, and a separate update call attaches the resolved address and the street number.
 */
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Domain.Entities.External;
using ComandaApp.Domain.Services.ExternalServices;
using ComandaApp.Domain.Services.Customers.Interfaces;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Entities;
using ComandaApp.Application.UseCases.Orders.Customers.Interfaces;
using ComandaApp.Application.UseCases.Orders.Customers.Validators;
using ComandaApp.Application.Mapper;
using ComandaApp.Exception;
using FluentValidation;

namespace ComandaApp.Application.UseCases.Orders.Customers
{
    public class CreateCustomerUseCase : ICreateCustomerUseCase
    {
        private readonly ICustomerService _customerService;
        private readonly IViaCepService _viaCepService;
        private readonly IRepublicaVirtualService _republicaVirtualService;

        public CreateCustomerUseCase(
            ICustomerService customerService,
            IViaCepService viaCepService,
            IRepublicaVirtualService republicaVirtualService)
        {
            _customerService = customerService;
            _viaCepService = viaCepService;
            _republicaVirtualService = republicaVirtualService;
        }

        public async Task<SearchCustomerResponse> CreateCustomer(CreateCustomerRequest request)
        {
            // Validation runs before any lookup or insert, so an invalid request throws a
            // FluentValidation ValidationException without calling any external service.
            await ValidateAsync(request);
            // Stays null when no postal code is given, and that null is still passed to
            // UpdateCustomer below.
            NormalizedAddress? normalizedAddress = null;
            var customerRequest = request.ToRequest();

            // Buscar endereço (República Virtual ou ViaCEP)
            if (!string.IsNullOrWhiteSpace(customerRequest.PostalCode))
            {
                var addressVirtual = await _republicaVirtualService.GetAddressByCepAsync(customerRequest.PostalCode);

                if (addressVirtual is not null)
                {
                    normalizedAddress = addressVirtual.ToNormalizedAddress();
                    // Only this branch overwrites Cep with the requested postal code; the ViaCEP
                    // result keeps whatever its mapping sets.
                    normalizedAddress.Cep = customerRequest.PostalCode;
                }
                else
                {
                    var viaCepAddress = await _viaCepService.GetAddressByCepAsync(customerRequest.PostalCode);
                    if (viaCepAddress is not null)
                        normalizedAddress = viaCepAddress.ToNormalizedAddress();
                }

                // Throwing here, before InsertCustomer, means no customer is created for a postal
                // code that neither service can resolve.
                if (normalizedAddress is null)
                    throw ConsumerException.NotFound(ResourceErrorMessages.ADDRESS_NOT_FOUND);
            }
            var insertResult = await _customerService.InsertCustomer(customerRequest);
            // Item2 of the insert result is the customer that is passed on, and Item1 is not used.
            var customer = insertResult.Item2;
            // The address and number are applied in a second call after the insert, not as part of
            // it.
            var updatedCustomer = await _customerService.UpdateCustomer(customer, normalizedAddress, customerRequest.Number);

            return updatedCustomer.ToResponse();
        }

        private static async Task ValidateAsync(CreateCustomerRequest request)
        {
            // A fresh validator is built on each call, and ValidateAndThrowAsync throws when any
            // rule fails.
            var validator = new CreateCustomerShortValidator();
            await validator.ValidateAndThrowAsync(request);
        }
    }
}
