/*
 * Drives the payment endpoints over HTTP, then checks the JSON replies and also the PAGAMENTOS and
 * CAIXAOPERACAO rows directly through SQL. Each test gets a logged-in client, seeds a product and
 * opens an order through OrderSeed on its own table number. Where a test pays, it opens the cash
 * register through the API first. Config inserts the CONFIG row, this machine's station, the
 * "other" card operator and four payment methods only while CONFIG is empty, so every test sees
 * the same settings.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using static ComandaApp.Tests.OrderSeed;

namespace ComandaApp.Tests;

/// <summary>
/// Payments of an order (api/v1/payments) on Firebird: the waiter's own open cash register takes them, the
/// station of this machine is recorded, and the order total (items + 10 % service) bounds them.
/// </summary>
public class PaymentsTests : IClassFixture<ApiFactory>
{
    /// <summary>
    /// One ApiFactory is shared by the class's tests. Each test opens its order on a distinct table
    /// number (30, 31), so OpenOrderOf finds only that test's open order.
    /// </summary>
    private readonly ApiFactory _db;

    public PaymentsTests(ApiFactory db)
    {
        _db = db;
        // Config returns at once when CONFIG already has a row, so calling it in every test's
        // constructor seeds the settings once.
        _db.Config();
    }

    private static async Task<JsonElement> Json(HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>
    /// Sends the same value as the order's totalValue and as the single payment item, so each call
    /// pays exactly one method for the given amount.
    /// </summary>
    private static Task<HttpResponseMessage> Pay(HttpClient client, int order, int method, decimal value) =>
        client.PostAsJsonAsync("api/v1/payments",
            new { orderId = order, totalValue = value, paymentItem = new { paymentMethodId = method, value } });

    /// <summary>
    /// Returns the client, the new order's id and the id the cashregister/open reply carries. The
    /// order holds one unit at the given price, so with the 10 % service fee a price of 50 gives a
    /// total of 55.
    /// </summary>
    private async Task<(HttpClient Client, int Order, int CashRegister)> OrderWithOpenCashRegisterAsync(int table, decimal price)
    {
        var client = await _db.AuthorizedClientAsync();
        var (product, detail) = _db.Product("PRATO " + table, price, _db.Category());
        var order = await _db.OpenOrderAsync(client, table, Item(product, detail, 1m));
        var open = await Json(await client.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 0m }));
        return (client, order, open.GetProperty("id").GetInt32());
    }

    [Fact]
    public async Task Types_create_list_and_delete_payments_of_an_order()
    {
        var (client, order, cashRegister) = await OrderWithOpenCashRegisterAsync(30, 50m);

        // The types endpoint lists the four methods Config seeded, under ids 1, 3, 4 and 18.
        var types = await Json(await client.GetAsync($"api/v1/payments/types/order/{order}"));
        var descriptions = types.GetProperty("payments").EnumerateArray().Select(p => p.GetProperty("description").GetString()).ToList();
        Assert.Equal(4, descriptions.Count);
        Assert.Contains("DINHEIRO", descriptions);
        Assert.Contains("PIX", descriptions);

        // Cash (method 1) for 20 plus credit card (method 3) for 35 covers the whole 55, which the
        // summary checks below rely on.
        Assert.Equal(HttpStatusCode.Created, (await Pay(client, order, 1, 20m)).StatusCode);
        var card = await Pay(client, order, 3, 35m);
        Assert.Equal(HttpStatusCode.Created, card.StatusCode);
        Assert.True(await card.Content.ReadFromJsonAsync<bool>());

        // Reads the cash payment row back to check its value, that it was booked on the register
        // opened above, and that it recorded a station.
        var cash = Convert.ToInt32(_db.Sql("SELECT CODIGO FROM PAGAMENTOS WHERE CODIGOPEDIDO = @p0 AND CODIGOFORMAPAGAMENTO = 1", order));
        Assert.Equal(20m, Convert.ToDecimal(_db.Sql("SELECT VALOR FROM PAGAMENTOS WHERE CODIGO = @p0", cash)));
        Assert.Equal(cashRegister, Convert.ToInt32(_db.Sql("SELECT CODIGOCAIXA FROM PAGAMENTOS WHERE CODIGO = @p0", cash)));
        Assert.NotEqual(DBNull.Value, _db.Sql("SELECT CODIGOESTACAO FROM PAGAMENTOS WHERE CODIGO = @p0", cash));
        // A card payment without an operator falls to the "other" operator (99).
        Assert.Equal(99, Convert.ToInt32(_db.Sql("SELECT OPERADORACARTAO FROM PAGAMENTOS WHERE CODIGOPEDIDO = @p0 AND CODIGOFORMAPAGAMENTO = 3", order)));

        var payments = await Json(await client.GetAsync($"api/v1/payments/order/{order}"));
        Assert.Equal(2, payments.GetProperty("payments").GetArrayLength());
        var summary = payments.GetProperty("summary");
        Assert.Equal(55m, summary.GetProperty("totalValue").GetDecimal());
        Assert.Equal(55m, summary.GetProperty("totalPaid").GetDecimal());
        Assert.Equal(0m, summary.GetProperty("remainingToPay").GetDecimal());

        // Fully paid: nothing more is taken.
        Assert.Equal(HttpStatusCode.BadRequest, (await Pay(client, order, 1, 1m)).StatusCode);

        // Deleting a payment sets DATADELETE and keeps the row, and it books the 20 as VALORSAIDA
        // on a TIPO 'E' operation of the same cash register.
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"api/v1/payments/{cash}/orders/{order}")).StatusCode);
        Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATADELETE FROM PAGAMENTOS WHERE CODIGO = @p0", cash));
        Assert.Equal(20m, Convert.ToDecimal(_db.Sql(
            "SELECT VALORSAIDA FROM CAIXAOPERACAO WHERE CODIGOCAIXA = @p0 AND TIPO = 'E'", cashRegister)));
        // The deleted payment drops out of the list and its 20 is owed again: the 55 total minus
        // the 35 card payment.
        payments = await Json(await client.GetAsync($"api/v1/payments/order/{order}"));
        Assert.Equal(1, payments.GetProperty("payments").GetArrayLength());
        Assert.Equal(20m, payments.GetProperty("summary").GetProperty("remainingToPay").GetDecimal());

        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"api/v1/payments/{cash}/orders/{order}")).StatusCode);     // already deleted
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"api/v1/payments/{cash}/orders/{order + 1}")).StatusCode); // other order
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"api/v1/payments/0/orders/{order}")).StatusCode);
    }

    [Fact]
    public async Task Payments_need_an_open_cash_register_an_open_order_and_a_value_within_the_remainder()
    {
        // Price 30 plus the 10 % service gives the 33 total that bounds the payments below.
        var client = await _db.AuthorizedClientAsync();
        var (product, detail) = _db.Product("PRATO DO DIA", 30m, _db.Category());
        var order = await _db.OpenOrderAsync(client, 31, Item(product, detail, 1m));

        // The waiter has no open cash register yet.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"api/v1/payments/types/order/{order}")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await Pay(client, order, 1, 10m)).StatusCode);

        // The reply to opening the register is not checked. From here on, each refusal comes from
        // the value, the order id or the order's state.
        await client.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 0m });
        Assert.Equal(HttpStatusCode.BadRequest, (await Pay(client, order, 1, 40m)).StatusCode);        // above the 33 left
        Assert.Equal(HttpStatusCode.BadRequest, (await Pay(client, order, 1, 0m)).StatusCode);         // no value
        // An order id of 0 is refused with BadRequest, while an id with no order behind it gives
        // NotFound.
        Assert.Equal(HttpStatusCode.BadRequest, (await Pay(client, 0, 1, 10m)).StatusCode);            // no order
        Assert.Equal(HttpStatusCode.NotFound, (await Pay(client, 999999, 1, 10m)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/v1/payments/order/999999")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/v1/payments/types/order/999999")).StatusCode);
        // None of the refused calls left a payment row.
        Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PAGAMENTOS WHERE CODIGOPEDIDO = @p0", order)));

        // A closed order takes no payment.
        _db.Sql("UPDATE PEDIDOS SET DATAFECHAMENTO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", order);
        Assert.Equal(HttpStatusCode.BadRequest, (await Pay(client, order, 1, 10m)).StatusCode);

        // A client created without the login token gets Unauthorized.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync($"api/v1/payments/order/{order}")).StatusCode);
    }

    [Fact]
    public async Task Payment_logs_are_accepted_for_known_and_unknown_providers()
    {
        var client = await _db.AuthorizedClientAsync();
        // Three provider names, the last one not known to the endpoint. Only the first is sent as
        // a failure, and each call still gets Created with a true body.
        foreach (var provider in new[] { "Stone", "Manual", "Desconhecido" })
        {
            var response = await client.PostAsJsonAsync("api/v1/payments/logs",
                new { provider, success = provider != "Stone", description = "transacao recusada" });
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            Assert.True(await response.Content.ReadFromJsonAsync<bool>());
        }
    }
}
