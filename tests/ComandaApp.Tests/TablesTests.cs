/*
 * Checks the table endpoints against orders written straight into PEDIDOS through TableSeed rather
 * than through the order API, so open, closed, deleted, joined and blocked tables can be set up
 * exactly. Listings are read as JSON, and the bill request flags are read back from PEDIDOS with
 * SQL. One test changes the shared CONFIG print setting and puts it back in a finally block,
 * because the fixture's database is shared by the class.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace ComandaApp.Tests;

/// <summary>
/// The table endpoints (api/v1/tables) through the real use cases and repositories on Firebird:
/// CONFIG has 200 tables; orders, joined tables and blocked numbers are put in the database as the
/// POS keeps them.
/// </summary>
public class TablesTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _db;

    public TablesTests(ApiFactory db)
    {
        _db = db;
        // Seeds the CONFIG row, with 200 tables and option 'M', only on first use; the
        // available-tables checks read both values.
        _db.Config();
    }

    private static async Task<JsonElement> Json(HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    [Fact]
    public async Task Available_open_and_details_show_the_tables_as_the_orders_hold_them()
    {
        var client = await _db.AuthorizedClientAsync();
        // A second user owns the other orders, so they show in allOpenTables but not in
        // myOpenTables.
        var other = _db.AddUser("outro" + Guid.NewGuid().ToString("N")[..6], "x", "Administrador");
        // Table 2 is blocked and has no order at all.
        _db.Sql("INSERT INTO MESACOMANDABLOQUEADA (NUMERO) VALUES (2)");
        // Table 1 belongs to the client's own order, matched by the user id in its token; the
        // order's NAME comes back as the observation.
        var mine = _db.SeedOrder(1, client.UserId(), total: 25m, name: "JANELA");
        var theirs = _db.SeedOrder(5, other, total: 0m);
        // Table 6 is joined to the order on table 5 through PEDIDOMESAS, so it is listed as open
        // under that order's id.
        _db.Sql("INSERT INTO PEDIDOMESAS (CODIGOPEDIDO, NUMERO) VALUES (@p0, 6)", theirs);
        // A closed order does not hold its table, so table 4 stays available.
        _db.SeedOrder(4, other, total: 10m, closed: true);
        var cat = _db.Category("BEBIDAS");
        var (soda, sodaD) = _db.Product("REFRI", 6m, cat);
        _db.SeedOrderItem(mine, soda, sodaD, "REFRI", 2m, 6m);

        var available = await Json(await client.GetAsync("api/v1/tables/available"));
        var numbers = available.GetProperty("tables").EnumerateArray().Select(t => t.GetProperty("number").GetInt32()).ToList();
        // The count and the option come from the CONFIG row. Numbers held by an open order or
        // blocked are left out, while a table whose only order is closed stays in.
        Assert.Equal(197, available.GetProperty("totalCount").GetInt32());
        Assert.Equal("M", available.GetProperty("defaultOption").GetString());
        Assert.DoesNotContain(1, numbers);
        Assert.DoesNotContain(2, numbers);
        Assert.DoesNotContain(5, numbers);
        Assert.Contains(4, numbers);
        Assert.All(available.GetProperty("tables").EnumerateArray(), t => Assert.Equal("Available", t.GetProperty("status").GetString()));

        var open = await Json(await client.GetAsync("api/v1/tables/open"));
        var all = open.GetProperty("allOpenTables").EnumerateArray().ToList();
        // The numbers are sorted before comparing, so the check does not depend on the listing's
        // order; 6 appears beside 5 because of the join.
        Assert.Equal([1, 5, 6], all.Select(t => t.GetProperty("number").GetInt32()).Order());
        Assert.Equal(3, open.GetProperty("totalOpenTables").GetInt32());
        // Only the client's own order is in myOpenTables, and it reads Busy.
        var my = Assert.Single(open.GetProperty("myOpenTables").EnumerateArray());
        Assert.Equal(mine, my.GetProperty("orderId").GetInt32());
        Assert.Equal("Busy", my.GetProperty("status").GetString());
        Assert.Equal("JANELA", my.GetProperty("observation").GetString());
        Assert.Equal(theirs, all.Single(t => t.GetProperty("number").GetInt32() == 6).GetProperty("orderId").GetInt32());

        var details = await client.GetAsync("api/v1/tables/details/1");
        Assert.Equal(HttpStatusCode.OK, details.StatusCode);
        var body = await details.Content.ReadAsStringAsync();
        Assert.Contains(mine.ToString(), body);
        Assert.Contains("REFRI", body);

        // A table with no open order still answers with an orderId of 0; this class's Json helper
        // does not check the status code.
        var empty = await Json(await client.GetAsync("api/v1/tables/details/77"));
        Assert.Equal(0, empty.GetProperty("orderId").GetInt32());
    }

    [Fact]
    public async Task Request_closing_flags_the_order_and_a_false_clears_the_flag_and_its_print()
    {
        var client = await _db.AuthorizedClientAsync();
        var order = _db.SeedOrder(31, client.UserId(), total: 12m);

        // With no query parameter the call requests the bill: CONTASOLICITADA turns 'S', while
        // IMPRESSAOSOLICITADA stays 'N' with the print setting at 'N'.
        var response = await client.PatchAsync($"api/v1/tables/status/{order}", null);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.True((await Json(response)).GetBoolean());
        Assert.Equal("S", _db.Sql("SELECT CONTASOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal("N", _db.Sql("SELECT IMPRESSAOSOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", order));

        var open = await Json(await client.GetAsync("api/v1/tables/open"));
        var table = open.GetProperty("allOpenTables").EnumerateArray().Single(t => t.GetProperty("number").GetInt32() == 31);
        Assert.True(table.GetProperty("billRequested").GetBoolean());
        // A requested bill shows the table as Blocked rather than Busy.
        Assert.Equal("Blocked", table.GetProperty("status").GetString());

        // With IMPRIMIRCONTAAOMARCARFECHAMENTO the request also asks for the bill to be printed.
        _db.Sql("UPDATE CONFIG SET IMPRIMIRCONTAAOMARCARFECHAMENTO = 'S'");
        try
        {
            Assert.Equal(HttpStatusCode.OK, (await client.PatchAsync($"api/v1/tables/status/{order}?requestClosing=true", null)).StatusCode);
            Assert.Equal("S", _db.Sql("SELECT IMPRESSAOSOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", order));
        }
        finally
        {
            // Reset in finally so that the other tests in the shared fixture see the print setting
            // off, even when an assertion above fails.
            _db.Sql("UPDATE CONFIG SET IMPRIMIRCONTAAOMARCARFECHAMENTO = 'N'");
        }

        // requestClosing=false clears both flags, including the print request set above.
        Assert.Equal(HttpStatusCode.OK, (await client.PatchAsync($"api/v1/tables/status/{order}?requestClosing=false", null)).StatusCode);
        Assert.Equal("N", _db.Sql("SELECT CONTASOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal("N", _db.Sql("SELECT IMPRESSAOSOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", order));
    }

    [Fact]
    public async Task Request_closing_refuses_closed_deleted_unknown_and_missing_orders()
    {
        var client = await _db.AuthorizedClientAsync();
        var closed = _db.SeedOrder(41, client.UserId(), total: 5m, closed: true);
        var deleted = _db.SeedOrder(42, client.UserId(), total: 5m);
        _db.Sql("UPDATE PEDIDOS SET DATADELETE = CURRENT_TIMESTAMP WHERE CODIGO = @p0", deleted);

        // Closed and deleted orders exist but are refused with BadRequest; an id with no order
        // gives NotFound, and 0 gives BadRequest.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PatchAsync($"api/v1/tables/status/{closed}", null)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PatchAsync($"api/v1/tables/status/{deleted}", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PatchAsync("api/v1/tables/status/999999", null)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PatchAsync("api/v1/tables/status/0", null)).StatusCode);
        // The refused request left the closed order's flag unchanged.
        Assert.Equal("N", _db.Sql("SELECT CONTASOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", closed));
    }

    [Fact]
    public async Task Tables_need_a_token_and_a_waiter_with_the_mobile_access_gets_them()
    {
        // Without a token, both the read and the update are refused.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync("api/v1/tables/available")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().PatchAsync("api/v1/tables/status/1", null)).StatusCode);

        // No permissions are passed, so the waiter holds only the mobile access that
        // ClientWithAsync always adds, and that is enough to list open tables.
        var waiter = await _db.ClientWithAsync();
        Assert.Equal(HttpStatusCode.OK, (await waiter.GetAsync("api/v1/tables/open")).StatusCode);
    }
}
