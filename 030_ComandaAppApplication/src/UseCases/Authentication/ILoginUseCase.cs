/*
 * Declares the login use case, which maps a login request asynchronously to a login response.
 */
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses.Authentication;

namespace ComandaApp.Application.UseCases.Authentication;

public interface ILoginUseCase
{
    Task<LoginResponse> Execute(LoginRequest request);
}
