/*
 * Declares a single async use case that turns an admin authorization request into its response.
 */
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses.Authentication;

namespace ComandaApp.Application.UseCases.Authentication;

public interface IAuthorizeAdminUseCase
{
    Task<AuthorizeAdminResponse> Execute(AuthorizeAdminRequest request);
}
