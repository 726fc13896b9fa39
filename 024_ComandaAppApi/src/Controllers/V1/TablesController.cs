/*
 * Exposes table endpoints under api/v1/tables to the ComandaMobile role. They list available
 * tables and open tables, return the order details for a table number, and change an order's
 * closing-request flag. Each action forwards to one injected use case and returns its result with
 * 200, null results included. None of the actions holds state or catches exceptions.
 */
using ComandaApp.Application.UseCases.Tables.Availables;
using ComandaApp.Application.UseCases.Tables.Opens;
using ComandaApp.Application.UseCases.Tables.TableDetails;
using ComandaApp.Application.UseCases.Tables.UpdateStatus;
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Contracts.Responses.Tables;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/tables")]
public class TablesController : ControllerBase
{
    private readonly IGetAvailableTablesUseCase _getAvailableTablesUseCase;
    private readonly IGetOpenTablesUseCase _getOpenTablesUseCase;
    private readonly IGetOrderDetailsByTableUseCase _getOrderDetailsByTableUseCase;
    private readonly IUpdateTableStatusUseCase _updateTableStatusUseCase;

    public TablesController(
        IGetAvailableTablesUseCase getAvailableTablesUseCase,
        IGetOpenTablesUseCase getOpenTablesUseCase,
        IGetOrderDetailsByTableUseCase getOrderDetailsByTableUseCase,
        IUpdateTableStatusUseCase updateTableStatusUseCase)
    {
        _getAvailableTablesUseCase = getAvailableTablesUseCase;
        _getOpenTablesUseCase = getOpenTablesUseCase;
        _getOrderDetailsByTableUseCase = getOrderDetailsByTableUseCase;
        _updateTableStatusUseCase = updateTableStatusUseCase;
    }

    [HttpGet("available")]
    [ProducesResponseType(typeof(AvailableTablesResponse), 200)]
    public async Task<IActionResult> GetAvailableTables()
    {
        AvailableTablesResponse? result = await _getAvailableTablesUseCase.Execute();
        return Ok(result);
    }

    [HttpGet("open")]
    [ProducesResponseType(typeof(OpenTablesResponse), 200)]
    public async Task<IActionResult> GetOpenTables()
    {
        OpenTablesResponse? result = await _getOpenTablesUseCase.Execute();
        return Ok(result);
    }

    [HttpGet("details/{tableNumber}")]
    [ProducesResponseType(typeof(OrderDetailsResponse), 200)]
    public async Task<IActionResult> GetTableDetails([FromRoute] int tableNumber)
    {
        // The lookup is by table number rather than order id. The result is the same
        // OrderDetailsResponse type the orders details endpoint returns, and it may be null.
        OrderDetailsResponse? result = await _getOrderDetailsByTableUseCase.Execute(tableNumber);
        return Ok(result);
    }

    [HttpPatch("status/{orderId}")]
    [ProducesResponseType(typeof(OrderDetailsResponse), 200)]
    public async Task<IActionResult> UpdateClosingStatus([FromRoute] int orderId, [FromQuery] bool requestClosing = true)
    {
        // requestClosing defaults to true when the query omits it. PATCH status/5 with no query
        // string calls the use case with 5 and true, and adding requestClosing=false sends false.
        // The boolean result is returned with 200.
        bool result = await _updateTableStatusUseCase.Execute(orderId, requestClosing);
        return Ok(result);
    }
}
