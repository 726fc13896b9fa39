/*
 * Runs order, table, fiscal status and payment flows against the rows the schema ships, plus
 * whatever Config and each test seed. One test opens an order and reads it back through order
 * details, table details and the fiscal status. The other sets a discount and a fee, pays the
 * resulting total in cash and finishes the order.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using static ComandaApp.Tests.OrderSeed;

namespace ComandaApp.Tests;

/// <summary>
/// Jobs of a new installation on the rows that database/schema.sql ships (ticket counter, order origins,
/// fiscal settings); the establishment, payment methods, users and products are the test's own.
/// </summary>
public class SchemaRowsTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _db;

    public SchemaRowsTests(ApiFactory db)
    {
        _db = db;
        _db.Config();
    }

    /// <summary>
    /// Fails the test with the response body as its message when the status is not a success, so
    /// every call passed through here is also checked for success.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task An_order_is_created_and_shown_with_its_table_and_the_fiscal_status_is_read()
    {
        var client = await _db.AuthorizedClientAsync();
        var (juice, juiceD) = _db.Product("SUCO", 8m, _db.Category());
        var order = await _db.OpenOrderAsync(client, 41, Item(juice, juiceD, 2m));

        var details = await Json(await client.GetAsync($"api/v1/orders/details/{order}"));
        Assert.Equal("SUCO", details.GetProperty("items")[0].GetProperty("productName").GetString());
        // The check searches the whole JSON text of table 41's details for the order id.
        Assert.Contains(order.ToString(), (await Json(await client.GetAsync("api/v1/tables/details/41"))).ToString());
        // The fiscal status reads as inactive on this database.
        Assert.False((await Json(await client.GetAsync("api/status/fiscal"))).GetProperty("active").GetBoolean());
    }

    [Fact]
    public async Task A_discount_and_a_fee_set_the_total_that_details_show_and_finish_takes()
    {
        var client = await _db.AuthorizedClientAsync();
        var (steak, steakD) = _db.Product("ALCATRA", 20m, _db.Category());
        var order = await _db.OpenOrderAsync(client, 42, Item(steak, steakD, 1m));
        // Leaves the order tagged and its item printed, as the POS agent would, before the fee and
        // discount are changed.
        _db.ProcessedByAgent(order);

        // 20 of items, a 10 % discount (2) and a service fee of 5: 23.
        Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync($"api/v1/orders/{order}/fees-discounts", new { option = 1, field = 2, amount = 10m })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync($"api/v1/orders/{order}/fees-discounts", new { option = 2, field = 1, amount = 5m })).StatusCode);
        var details = await Json(await client.GetAsync($"api/v1/orders/details/{order}"));
        Assert.Equal(23m, details.GetProperty("summary").GetProperty("totalValue").GetDecimal());

        // Opens the register so that the cash payment of 23, the whole total shown above, is taken
        // before finish is called.
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 0m })).StatusCode);
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/v1/payments",
            new { orderId = order, totalValue = 23m, paymentItem = new { paymentMethodId = 1, value = 23m } })).StatusCode);
        await Json(await client.PostAsJsonAsync("api/v1/orders/finish", new { orderId = order }));
        // Finish counts as done when the order row carries a closing date.
        Assert.NotEqual(DBNull.Value, _db.OrderColumn(order, "DATAFECHAMENTO"));
    }
}
