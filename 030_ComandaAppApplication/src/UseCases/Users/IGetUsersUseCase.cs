/*
 * Returns all users as a list of user responses.
 */
using ComandaApp.Contracts.Responses.Users;

namespace ComandaApp.Application.UseCases.Users;

public interface IGetUsersUseCase
{
    Task<List<UsersResponse>> Execute();
}
