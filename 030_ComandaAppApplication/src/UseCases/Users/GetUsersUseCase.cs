/*
 * Fetches every user from the user service and maps each one to a response that carries only the
 * id and the username, dropping any other fields.
 */
using ComandaApp.Application.Services.Users;
using ComandaApp.Contracts.Responses.Users;

namespace ComandaApp.Application.UseCases.Users;

public class GetUsersUseCase : IGetUsersUseCase
{
    private readonly IUserService _userService;

    public GetUsersUseCase(IUserService userService)
    {
        _userService = userService;
    }

    public async Task<List<UsersResponse>> Execute()
    {
        var results = await _userService.GetAllUsers();

        // An empty source list yields an empty response list, not null.
        var listResult = new List<UsersResponse>();
        foreach (var result in results)
        {
            listResult.Add(new UsersResponse
            {
                Id = result.Id,
                Username = result.Username,
            });
        }

        return listResult;
    }
}
