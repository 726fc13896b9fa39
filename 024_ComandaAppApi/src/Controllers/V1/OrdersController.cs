/*
 * Exposes the order endpoints under api/v1/orders to callers in the ComandaMobile role. Each
 * action passes its route, query or body values to one injected use case and wraps the result in
 * an HTTP response, keeping no state between requests. The use cases cover finishing an order,
 * creating an order with items, cloning an item, reading details and recent items, creating and
 * searching customers, changing an order's table, listing orders on the same table, and reading or
 * updating fees and discounts. No action catches exceptions, so a use case failure leaves the
 * action unanswered and propagates out.
 */
using ComandaApp.Api.Extensions;
using ComandaApp.Application.UseCases.Orders.Customers.Create;
using ComandaApp.Application.UseCases.Orders.Customers.Search;
using ComandaApp.Application.UseCases.Orders.Management.CloneItem;
using ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;
using ComandaApp.Application.UseCases.Orders.Management.Details;
using ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;
using ComandaApp.Application.UseCases.Orders.Management.Finish;
using ComandaApp.Application.UseCases.Orders.Management.RecentItems;
using ComandaApp.Application.UseCases.Orders.Management.UpdateTable;
using ComandaApp.Application.UseCases.Orders.SameTable;
using ComandaApp.Contracts.Requests.Customers;
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses;
using ComandaApp.Contracts.Responses.Customers;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Contracts.Responses.Orders.Reward;
using OrderDetailsResponse = ComandaApp.Contracts.Responses.Orders.Items.OrderDetailsResponse;
using ComandaApp.Exception.BaseException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/orders")]
public class OrdersController : ControllerBase
{
    /// <summary>
    /// Each use case is set once by the constructor and only read afterwards, so the controller
    /// adds no shared mutable state of its own.
    /// </summary>
    private readonly IFinishOrderUseCase _finishOrderUseCase;
    private readonly IGetOrderDetailsUseCase _getOrderDetailsUseCase;
    private readonly IGetRecentItemsUseCase _getRecentItemsUseCase;
    private readonly ICreateCustomerUseCase _createCustomerUseCase;
    private readonly ISearchCustomerUseCase _searchCustomerUseCase;
    private readonly ICreateAndInsertUseCase _createAndInsertUseCase;
    private readonly ICloneOrderItemUseCase _cloneOrderItemUseCase;
    private readonly IUpdateOrderTableUseCase _updateOrderTableUseCase;
    private readonly IGetOrdersSameTableUseCase _getOrdersSameTableUseCase;
    private readonly IGetOrderFeesDiscountsUseCase _getOrderFeesDiscountsUseCase;
    private readonly IUpdateOrderFeesDiscountsUseCase _updateOrderFeesDiscountsUseCase;

    public OrdersController(
        IFinishOrderUseCase finishOrderUseCase,
        IGetOrderDetailsUseCase getOrderDetailsUseCase,
        IGetRecentItemsUseCase getRecentItemsUseCase,
        ICreateCustomerUseCase createCustomerUseCase,
        ISearchCustomerUseCase searchCustomerUseCase,
        ICreateAndInsertUseCase createAndInsertUseCase,
        ICloneOrderItemUseCase cloneOrderItemUseCase,
        IUpdateOrderTableUseCase updateOrderTableUseCase,
        IGetOrdersSameTableUseCase getOrdersSameTableUseCase,
        IGetOrderFeesDiscountsUseCase getOrderFeesDiscountsUseCase,
        IUpdateOrderFeesDiscountsUseCase updateOrderFeesDiscountsUseCase)
    {
        _getOrderFeesDiscountsUseCase = getOrderFeesDiscountsUseCase;
        _updateOrderFeesDiscountsUseCase = updateOrderFeesDiscountsUseCase;
        _finishOrderUseCase = finishOrderUseCase;
        _getOrderDetailsUseCase = getOrderDetailsUseCase;
        _getRecentItemsUseCase = getRecentItemsUseCase;
        _createCustomerUseCase = createCustomerUseCase;
        _searchCustomerUseCase = searchCustomerUseCase;
        _createAndInsertUseCase = createAndInsertUseCase;
        _cloneOrderItemUseCase = cloneOrderItemUseCase;
        _updateOrderTableUseCase = updateOrderTableUseCase;
        _getOrdersSameTableUseCase = getOrdersSameTableUseCase;
    }

    [HttpPost("finish")]
    [ProducesResponseType(typeof(bool), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> FinishOrder([FromBody] FinishOrderRequest request)
    {
        // The rewards result may be null, and it is passed to Ok unchanged.
        RewardsOrderResponse? result = await _finishOrderUseCase.Execute(request);
        return Ok(result);
    }

    [HttpPost("create")]
    [ProducesResponseType(typeof(bool), 201)]
    [ProducesResponseType(typeof(OrderItemException), 207)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> CreateOrder([FromBody] CreateOrderRequest request)
    {
        // remoteIp starts as the empty string. It is replaced only when the request carries
        // OrderId 0, so the use case gets an IP solely in that case.
        string? remoteIp = string.Empty;
        if (request.OrderId == 0)
        {
            // With OrderId 0 the caller's address comes from GetIP on the current HTTP context.
            // With OrderId 12 this line is skipped and the use case receives an empty string.
            remoteIp = Request.HttpContext.GetIP();
        }
        // Any result of the use case is discarded, so only an exception keeps the action from
        // answering 201.
        await _createAndInsertUseCase.Execute(request, remoteIp);
        // The response carries body true and an empty location string, because nothing from the
        // use case is reported back.
        return Created(string.Empty, true);
    }

    [HttpPost("{orderId}/items/{orderItemId}/clone")]
    [ProducesResponseType(typeof(bool), 200)]
    [ProducesResponseType(typeof(OrderItemException), 207)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    public async Task<IActionResult> CloneOrderItem([FromRoute] int orderId, [FromRoute] int orderItemId)
    {
        // Both ids come from the route, order first. The use case's boolean is returned with 200
        // either way, so a false result still arrives as a 200 response.
        bool result = await _cloneOrderItemUseCase.Execute(orderId, orderItemId);
        return Ok(result);
    }

    [HttpGet("details/{orderId}")]
    [ProducesResponseType(typeof(OrderDetailsResponse), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> GetDetailsOrder([FromRoute] int orderId)
    {
        // The order id from the route is the only input, and the details object is returned with
        // 200 as produced.
        OrderDetailsResponse result = await _getOrderDetailsUseCase.Execute(orderId);
        return Ok(result);
    }

    [HttpGet("recentItems")]
    [ProducesResponseType(typeof(List<RecentItemsResponse>), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    public async Task<IActionResult> GetRecentItems()
    {
        // Takes no input from the request. The list may be null, and it is passed to Ok as is.
        List<RecentItemsResponse>? result = await _getRecentItemsUseCase.Execute();
        return Ok(result);
    }

    [HttpPost("customer/create")]
    [ProducesResponseType(typeof(bool), 201)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    public async Task<IActionResult> CreateCustomer([FromBody] CreateCustomerRequest request)
    {
        // The new customer comes back as a SearchCustomerResponse through Ok, so the status is 200
        // rather than 201.
        SearchCustomerResponse result = await _createCustomerUseCase.Execute(request);
        return Ok(result);
    }

    [HttpGet("customer/search")]
    [ProducesResponseType(typeof(SearchCustomerResponse), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    public async Task<IActionResult> SearchCustomer([FromQuery] string search)
    {
        // The search text is read from the query string and handed over without checks here. The
        // resulting list may be null.
        List<SearchCustomerResponse>? result = await _searchCustomerUseCase.Execute(search);
        return Ok(result);
    }

    /// <summary>
    /// Atualiza os dados da mesa de uma comanda
    /// </summary>
    [HttpPatch("{orderId}/table")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status404NotFound)]
    [ProducesResponseType(typeof(ApiErrorResponse), StatusCodes.Status400BadRequest)]
    public async Task<IActionResult> UpdateOrderTable(
        [FromRoute] int orderId,
        [FromBody] UpdateOrderTableRequest request)
    {
        // Any result of this call is discarded. Reaching the next line counts as success, so
        // failures have to surface as exceptions for the client to see anything but 204.
        await _updateOrderTableUseCase.Execute(orderId, request);
        return NoContent(); // 204 - sucesso sem retorno de conteúdo
    }

    /// <summary>
    /// Obtém todas as comandas da mesma mesa
    /// </summary>
    [HttpGet("{orderId}/same-table")]
    [ProducesResponseType(typeof(OrderSameTableResponse), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    public async Task<IActionResult> GetOrdersSameTable([FromRoute] int orderId)
    {
        // Only the order id is sent; the use case itself finds the table that id belongs to and
        // gathers that table's orders.
        OrderSameTableResponse result = await _getOrdersSameTableUseCase.Execute(orderId);
        return Ok(result);
    }

    /// <summary>
    /// Obtém as configurações de taxas e descontos de uma comanda
    /// </summary>
    [HttpGet("{orderId}/fees-discounts")]
    [ProducesResponseType(typeof(OrderFeesDiscountsResponse), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    public async Task<IActionResult> GetOrderFeesDiscounts([FromRoute] int orderId)
    {
        // Read-only counterpart of the PUT below on the same route, returning the current fee and
        // discount values with 200.
        OrderFeesDiscountsResponse result = await _getOrderFeesDiscountsUseCase.Execute(orderId);
        return Ok(result);
    }

    /// <summary>
    /// Atualiza as taxas e descontos de uma comanda
    /// </summary>
    [HttpPut("{orderId}/fees-discounts")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 401)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    public async Task<IActionResult> UpdateOrderFeesDiscounts(
        [FromRoute] int orderId,
        [FromBody] UpdateOrderFeesDiscountsRequest request)
    {
        // As with the table update, the call's outcome is not inspected. Only an exception stops
        // the 204.
        await _updateOrderFeesDiscountsUseCase.Execute(orderId, request);
        return NoContent(); // 204 - sucesso sem retorno de conteúdo
    }
}
