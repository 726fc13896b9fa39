/*
 * Contract for the login step: takes a login request and asynchronously returns a login response.
 */
using ComandaApp.Contracts.Responses.Authentication;
using ComandaApp.Contracts.Requests.Authentication;

namespace ComandaApp.Application.UseCases.Authentication.Interfaces
{
    public interface ILoginUseCase
    {
        Task<LoginResponse> Login(LoginRequest request);
    }
}
