/*
 * Serves the user list at GET api/v1/users to the ComandaMobile role. The single injected use case
 * produces the list, which is returned with 200 and may contain null entries.
 */
using ComandaApp.Application.UseCases.Users;
using ComandaApp.Contracts.Responses.Users;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/users")]
public class UsersController : ControllerBase
{
    private readonly IGetUsersUseCase _getUsersUseCase;

    public UsersController(IGetUsersUseCase getUsersUseCase)
    {
        _getUsersUseCase = getUsersUseCase;
    }

    [HttpGet]
    [ProducesResponseType(typeof(UsersResponse), 200)]
    public async Task<IActionResult> GetUsers()
    {
        List<UsersResponse?> result = await _getUsersUseCase.Execute();
        return Ok(result);
    }
}
