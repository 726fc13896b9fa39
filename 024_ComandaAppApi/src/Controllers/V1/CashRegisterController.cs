/*
 * Maps the cash register HTTP routes onto four application use cases injected through the
 * constructor, one per action. Every action needs the ComandaMobile role set on the class, awaits
 * its use case and wraps the result without inspecting it. Opening answers 201 and the others
 * answer 200. The controller keeps no state between requests, so any required order of opening,
 * reading, listing movements and closing is enforced inside the use cases.
 */
using ComandaApp.Application.UseCases.CashRegister.Close;
using ComandaApp.Application.UseCases.CashRegister.Current;
using ComandaApp.Application.UseCases.CashRegister.Movements;
using ComandaApp.Application.UseCases.CashRegister.Open;
using ComandaApp.Contracts.Requests.CashRegister;
using ComandaApp.Contracts.Responses;
using ComandaApp.Contracts.Responses.CashRegister;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/cashregister")]
public class CashRegisterController : ControllerBase
{
    /// <summary>
    /// Each use case is held only for this controller instance, which the framework creates per
    /// request by default.
    /// </summary>
    private readonly IGetCurrentCashRegisterUseCase _getCurrentCashRegisterUseCase;
    private readonly IOpenCashRegisterUseCase _openCashRegisterUseCase;
    private readonly ICloseCashRegisterUseCase _closeCashRegisterUseCase;
    private readonly IGetCashRegisterMovementsUseCase _getCashRegisterMovementsUseCase;

    public CashRegisterController(
        IGetCurrentCashRegisterUseCase getCurrentCashRegisterUseCase,
        IOpenCashRegisterUseCase openCashRegisterUseCase,
        ICloseCashRegisterUseCase closeCashRegisterUseCase,
        IGetCashRegisterMovementsUseCase getCashRegisterMovementsUseCase)
    {
        _getCurrentCashRegisterUseCase = getCurrentCashRegisterUseCase;
        _openCashRegisterUseCase = openCashRegisterUseCase;
        _closeCashRegisterUseCase = closeCashRegisterUseCase;
        _getCashRegisterMovementsUseCase = getCashRegisterMovementsUseCase;
    }

    [HttpGet("current")]
    [ProducesResponseType(typeof(CurrentCashRegisterResponse), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrent()
    {
        // Takes no input, so which register counts as current is decided inside the use case and
        // not by the request.
        var response = await _getCurrentCashRegisterUseCase.Execute();
        return Ok(response);
    }

    [HttpPost("open")]
    [ProducesResponseType(typeof(CashRegisterResponse), StatusCodes.Status201Created)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> Open([FromBody] OpenCashRegisterRequest request)
    {
        var response = await _openCashRegisterUseCase.Execute(request);
        // Responds 201 with an empty location string instead of a URI for the new register, so
        // clients must read the created data from the body.
        return Created(string.Empty, response);
    }

    [HttpPost("close")]
    [ProducesResponseType(typeof(CashRegisterResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> Close([FromBody] CloseCashRegisterRequest request)
    {
        // Only the success path is returned here; the 400, 401 and 500 codes listed above are
        // produced outside this method.
        var response = await _closeCashRegisterUseCase.Execute(request);
        return Ok(response);
    }

    [HttpGet("movements")]
    [ProducesResponseType(typeof(List<CashRegisterMovementResponse>), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> GetMovements()
    {
        // As in GetCurrent, no filter comes from the request, and the use case decides which
        // movements go into the list.
        var movements = await _getCashRegisterMovementsUseCase.Execute();
        return Ok(movements);
    }
}
