/*
 * Exposes the two authentication endpoints as thin wrappers: each action resolves its use case
 * from the request services, forwards the body unchanged and returns the use case result with 200.
 * The class has no Authorize attribute, so login is reachable without a token, while admin
 * authorization sets its own role rule.
 */
using ComandaApp.Application.UseCases.Authentication;
using ComandaApp.Contracts.Requests.Authentication;
using ComandaApp.Contracts.Responses;
using ComandaApp.Contracts.Responses.Authentication;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Route("api/v1/auth")]
public class AuthController : ControllerBase
{
    [HttpPost("login")]
    [ProducesResponseType(typeof(LoginResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> Login([FromServices] ILoginUseCase useCase, [FromBody] LoginRequest request)
    {
        var response = await useCase.Execute(request);
        return Ok(response);
    }

    /// <summary>
    /// Unlike login, this action needs a caller who is already authenticated with the ComandaMobile
    /// role.
    /// </summary>
    [HttpPost("authorize-admin")]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "ComandaMobile")]
    [ProducesResponseType(typeof(AuthorizeAdminResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> AuthorizeAdmin([FromServices] IAuthorizeAdminUseCase useCase, [FromBody] AuthorizeAdminRequest request)
    {
        var response = await useCase.Execute(request);
        return Ok(response);
    }
}
