/*
 * Reports service status through two small actions: an anonymous version check and a fiscal flag
 * that needs the ComandaMobile role.
 */
using ComandaApp.Api.Extensions;
using ComandaApp.Application.UseCases.Fiscal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.V1;

[ApiController]
[Route("api/status")]
public class StatusController : ControllerBase
{
    [HttpGet("version")]
    [AllowAnonymous]
    [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
    public IActionResult GetVersion()
    {
        var version = VersionApiExtensions.GetVersion();
        // Wraps the version in an anonymous object, so the JSON carries a version property, unlike
        // VersionController, which returns the bare value.
        return Ok(new { version });
    }

    [HttpGet("fiscal")]
    [Authorize(Roles = "ComandaMobile")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> GetFiscal([FromServices] IGetFiscalActiveUseCase useCase)
    {
        var response = await useCase.GetFiscalActive();
        return Ok(response);
    }
}
