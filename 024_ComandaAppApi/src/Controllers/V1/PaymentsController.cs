/*
 * Exposes payment endpoints under api/v1/payments to the ComandaMobile role, each forwarding to
 * one injected use case. They list payment types and payments for an order, create a payment,
 * delete one, and write payment logs. The log use case is shared by two actions. It runs on its
 * own for the logs endpoint, and after payment creation only when creation reports success.
 */
using ComandaApp.Application.UseCases.Payments.CommonLogs;
using ComandaApp.Application.UseCases.Payments.Create;
using ComandaApp.Application.UseCases.Payments.Delete;
using ComandaApp.Application.UseCases.Payments.OrderPayments;
using ComandaApp.Application.UseCases.Payments.Types;
using ComandaApp.Contracts.Requests.Payments;
using ComandaApp.Contracts.Responses;
using ComandaApp.Contracts.Responses.Payments;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ComandaApp.Api.Controllers.v1;

[ApiController]
[Authorize(Roles = "ComandaMobile")]
[Route("api/v1/payments")]
public class PaymentsController : ControllerBase
{
    private readonly IGetPaymentTypesUseCase _getPaymentTypesUseCase;
    private readonly IGetOrderPaymentsUseCase _getOrderPaymentsUseCase;
    private readonly ICreatePaymentUseCase _createPaymentUseCase;
    private readonly IDeletePaymentUseCase _deletePaymentUseCase;
    private readonly IPaymentLogsUseCase _paymentLogsUseCase;

    public PaymentsController(IGetPaymentTypesUseCase getPaymentTypesUseCase,
                              IGetOrderPaymentsUseCase getOrderPaymentsUseCase,
                              ICreatePaymentUseCase createPaymentUseCase,
                              IDeletePaymentUseCase deletePaymentUseCase,
                              IPaymentLogsUseCase paymentLogsUseCase)
    {
        _getPaymentTypesUseCase = getPaymentTypesUseCase;
        _getOrderPaymentsUseCase = getOrderPaymentsUseCase;
        _createPaymentUseCase = createPaymentUseCase;
        _deletePaymentUseCase = deletePaymentUseCase;
        _paymentLogsUseCase = paymentLogsUseCase;
    }

    [HttpGet("types/order/{orderId}")]
    [ProducesResponseType(typeof(List<PaymentTypesResponse>), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> GetPaymentTypes([FromRoute] int orderId)
    {
        // The result may be null, and it is returned with 200 unchanged.
        PaymentTypesResponse? result = await _getPaymentTypesUseCase.Execute(orderId);
        return Ok(result);
    }

    [HttpGet("order/{orderId}")]
    [ProducesResponseType(typeof(List<OrderPaymentResponse>), 200)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> GetOrderPayments([FromRoute] int orderId)
    {
        // The order's payments come back as a single response object that may be null, passed to
        // Ok unchanged.
        OrderPaymentResponse? result = await _getOrderPaymentsUseCase.Execute(orderId);
        return Ok(result);
    }

    [HttpPost]
    [ProducesResponseType(typeof(bool), 201)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> CreatePayments([FromBody] CreatePaymentRequest request)
    {
        // Logging depends on this flag. If creation returns true, the log use case runs and the
        // response is 201 with true. If it returns false, no log is written and the response is
        // still 201, with false.
        bool paymentResult = await _createPaymentUseCase.Execute(request);
        if (paymentResult)
        {
            // The same log use case that CreatePaymentLogs calls with a PaymentLogRequest receives
            // the payment request here. It runs after the payment, so a failure here throws after
            // the payment was already created.
            await _paymentLogsUseCase.Execute(request);
        }
        return Created(string.Empty, paymentResult);
    }

    [HttpDelete("{paymentId}/orders/{orderId}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> DeletePayment([FromRoute] int paymentId, [FromRoute] int orderId)
    {
        // Both ids come from the route, payment first in the path and in the call. Any result is
        // discarded, and 204 follows unless the call throws.
        await _deletePaymentUseCase.Execute(paymentId, orderId);
        return NoContent();
    }

    [HttpPost("logs")]
    [ProducesResponseType(typeof(bool), 201)]
    [ProducesResponseType(typeof(ApiErrorResponse), 400)]
    [ProducesResponseType(typeof(ApiErrorResponse), 404)]
    [ProducesResponseType(typeof(ApiErrorResponse), 500)]
    public async Task<IActionResult> CreatePaymentLogs([FromBody] PaymentLogRequest request)
    {
        // Writes a log without creating a payment. The response is 201 with true whatever the use
        // case does, unless it throws.
        await _paymentLogsUseCase.Execute(request);
        return Created(string.Empty, true);
    }
}
