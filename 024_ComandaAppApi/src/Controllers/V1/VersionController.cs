/*
 * Provides anonymous endpoints for reading the API version and for letting clients report
 * connection failures, which are written through the injected system logger.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using ComandaApp.Api.Extensions;
using ComandaApp.Api.Logging.Interfaces;
using ComandaApp.Contracts.Requests.Version;

namespace ComandaApp.Api.Controllers.V1;

[ApiController]
[Route("api/version")]
[AllowAnonymous]
public class VersionController : ControllerBase
{
    private readonly ISystemLogger _systemLogger;

    public VersionController(ISystemLogger systemLogger)
    {
        _systemLogger = systemLogger;
    }

    [HttpGet]
    [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
    public IActionResult GetVersion()
    {
        var versao = VersionApiExtensions.GetVersion();
        return Ok(versao);
    }

    [HttpPost("connection-log")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<IActionResult> LogConnectionError([FromBody] VersionConnectionLogRequest request)
    {
        // Because of the class-level AllowAnonymous, this log is accepted without a token. The
        // description is logged as a warning under a fixed source name, and 200 follows once the
        // log call completes.
        await _systemLogger.LogWarningAsync("VersionController.ConnectionError", request.Description, null);
        return Ok();
    }
}
