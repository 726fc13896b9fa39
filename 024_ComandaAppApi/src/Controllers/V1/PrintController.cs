/*
 * Builds printable text for an order through four use cases, each resolved per action from the
 * request services rather than held in fields. The text and consumption-form actions take the
 * order id from the route and an optional printWidth query value. Status needs only the order id,
 * and reprint also reads a request body. Every action returns the use case result with 200 and
 * adds no checks of its own.
 */
using ComandaApp.Application.UseCases.Print;
using ComandaApp.Contracts.Requests.Print;
using ComandaApp.Contracts.Responses;
using ComandaApp.Contracts.Responses.Print;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.V1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/print")]
public class PrintController : ControllerBase
{
    [HttpGet("text/{orderId}")]
    [ProducesResponseType(typeof(OrderPrintTextResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetPrintText([FromServices] IGetOrderPrintTextUseCase useCase, [FromRoute] int orderId, [FromQuery] int printWidth = 48)
    {
        // printWidth falls back to 48 when the query omits it and is forwarded without range
        // checks, so any width limits live in the use case.
        var response = await useCase.Execute(orderId, printWidth);
        return Ok(response);
    }

    [HttpGet("consumption-forms/{orderId}")]
    [ProducesResponseType(typeof(ConsumptionFormsPrintResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetConsumptionFormsPrintText([FromServices] IGetConsumptionFormsPrintTextUseCase useCase, [FromRoute] int orderId, [FromQuery] int printWidth = 48)
    {
        // Uses the same width default as the order text but calls the consumption-forms use case
        // instead.
        var response = await useCase.Execute(orderId, printWidth);
        return Ok(response);
    }

    [HttpGet("consumption-forms/{orderId}/status")]
    [ProducesResponseType(typeof(ConsumptionFormsStatusResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetConsumptionFormsStatus([FromServices] IGetConsumptionFormsStatusUseCase useCase, [FromRoute] int orderId)
    {
        // Takes no width, because only the order id reaches this use case.
        var response = await useCase.Execute(orderId);
        return Ok(response);
    }

    [HttpPost("consumption-forms/{orderId}/reprint")]
    [ProducesResponseType(typeof(ConsumptionFormsPrintResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> ReprintConsumptionForms([FromServices] IReprintConsumptionFormsPrintTextUseCase useCase, [FromRoute] int orderId, [FromBody] ReprintConsumptionFormsRequest request)
    {
        // The order id comes from the route and the reprint options from the body, and both go to
        // the use case together.
        var response = await useCase.Execute(orderId, request);
        return Ok(response);
    }
}
