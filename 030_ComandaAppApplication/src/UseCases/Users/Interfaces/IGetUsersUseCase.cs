/*
 * Contract returning a list of responses for all users. It takes no parameters.
 */
using ComandaApp.Contracts.Responses.Users;

namespace ComandaApp.Application.UseCases.Users.Interfaces
{
    public interface IGetUsersUseCase
    {
        Task<List<UsersResponse>> GetAllUsers();
    }
}
