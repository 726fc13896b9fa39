/*
 * Drives the cash register endpoints end to end through clients from the shared ApiFactory,
 * checking both the JSON answers and the CAIXA rows read back with raw SQL. The first test follows
 * one register from closed, through open, a payment and a withdrawal, to closed again. The second
 * checks when a close whose informed balance differs from the computed one is accepted. The third
 * checks how the caller's permissions shape each answer. Two small helpers parse response bodies
 * and build the close request.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Domain.Enums;
using static ComandaApp.Tests.OrderSeed;

namespace ComandaApp.Tests;

/// <summary>
/// The waiter's cash register (api/v1/cashregister) on Firebird: one open register per user (CAIXA without a
/// closing date), its balance being the opening balance plus the payments it took.
/// </summary>
public class CashRegisterTests : IClassFixture<ApiFactory>
{
    /// <summary>
    /// xUnit creates this fixture once and hands the same instance to every test of the class, so
    /// the database behind it is shared by all of them.
    /// </summary>
    private readonly ApiFactory _db;

    public CashRegisterTests(ApiFactory db)
    {
        _db = db;
        // Runs in the constructor, so it runs before each test, because xUnit builds a new
        // instance of the class for every test.
        _db.Config();
    }

    /// <summary>
    /// Reads the body as a loose JsonElement so a test can probe single properties without any
    /// response type.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>
    /// A null balance sends no informed final balance. When admin and password are given, they ask
    /// another user to authorize a divergent close.
    /// </summary>
    private static Task<HttpResponseMessage> Close(HttpClient client, decimal? balance, string? admin = null, string? password = null) =>
        client.PostAsJsonAsync("api/v1/cashregister/close",
            new { informedFinalBalance = balance, adminUsername = admin, adminPassword = password });

    [Fact]
    public async Task Open_current_movements_and_close_follow_the_payments_taken()
    {
        var client = await _db.AuthorizedClientAsync();
        var current = await Json(await client.GetAsync("api/v1/cashregister/current"));
        // Before opening, the fully authorized client sees no open register but is allowed to open
        // and close one.
        Assert.False(current.GetProperty("isOpen").GetBoolean());
        Assert.True(current.GetProperty("canOpenClose").GetBoolean());

        var opened = await client.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 100m, observation = "troco" });
        Assert.Equal(HttpStatusCode.Created, opened.StatusCode);
        var id = (await Json(opened)).GetProperty("id").GetInt32();
        // Sql returns the single scalar of the query, here the stored opening balance, with @p0
        // bound to the register id.
        Assert.Equal(100m, Convert.ToDecimal(_db.Sql("SELECT SALDOINICIAL FROM CAIXA WHERE CODIGO = @p0", id)));
        Assert.Equal("troco", _db.Sql("SELECT OBSERVACAO FROM CAIXA WHERE CODIGO = @p0", id));
        // Opening again gives the register already open.
        var again = await Json(await client.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 5m }));
        // The second open, with 5, gets back the first register with its opening of 100 rather
        // than a second register.
        Assert.Equal(id, again.GetProperty("id").GetInt32());
        Assert.Equal(100m, again.GetProperty("initialBalance").GetDecimal());

        // A 40 product ordered once on order number 50. The payment of 44 that follows is what the
        // register counts, not the item price.
        var (product, detail) = _db.Product("FEIJOADA", 40m, _db.Category());
        var order = await _db.OpenOrderAsync(client, 50, Item(product, detail, 1m));
        await client.PostAsJsonAsync("api/v1/payments",
            new { orderId = order, totalValue = 44m, paymentItem = new { paymentMethodId = 18, value = 44m } });
        // A withdrawal made on the POS is an exit of the register.
        _db.Sql(@"INSERT INTO CAIXAOPERACAO (CODIGOCAIXA, CODIGOFORMAPAGAMENTO, DATAOPERACAO, VALORSAIDA, TIPO, OBSERVACAO)
                  VALUES (@p0, 1, CURRENT_TIMESTAMP, 10, 'S', 'SANGRIA')", id);

        current = await Json(await client.GetAsync("api/v1/cashregister/current"));
        Assert.True(current.GetProperty("isOpen").GetBoolean());
        Assert.Equal(id, current.GetProperty("id").GetInt32());
        // Balance trace: 100 opening plus the 44 payment gives 144. The 10 withdrawal inserted
        // straight into CAIXAOPERACAO is listed among the movements below but does not lower this
        // figure.
        Assert.Equal(144m, current.GetProperty("currentBalance").GetDecimal());

        var movements = await Json(await client.GetAsync("api/v1/cashregister/movements"));
        // Exactly two movements come back: the payment entry first, carrying its order id and
        // order number 50, then the withdrawal exit.
        Assert.Equal(2, movements.GetArrayLength());
        Assert.Equal("entrada", movements[0].GetProperty("type").GetString());
        Assert.Equal("PIX", movements[0].GetProperty("description").GetString());
        Assert.Equal(44m, movements[0].GetProperty("value").GetDecimal());
        Assert.Equal(order, movements[0].GetProperty("orderId").GetInt32());
        Assert.Equal(50, movements[0].GetProperty("orderNumber").GetInt32());
        Assert.Equal("saida", movements[1].GetProperty("type").GetString());
        Assert.Equal("SANGRIA", movements[1].GetProperty("description").GetString());

        // Informing 144, equal to the computed balance, makes the close non-divergent, so it needs
        // no authorizer and the informed balance column stays null.
        var closed = await Close(client, 144m);
        Assert.Equal(HttpStatusCode.OK, closed.StatusCode);
        Assert.Equal(144m, (await Json(closed)).GetProperty("finalBalance").GetDecimal());
        // A closing date now marks the register closed, and SALDOFINAL keeps the computed 144.
        Assert.NotEqual(DBNull.Value, _db.Sql("SELECT DATAFECHAMENTO FROM CAIXA WHERE CODIGO = @p0", id));
        Assert.Equal(144m, Convert.ToDecimal(_db.Sql("SELECT SALDOFINAL FROM CAIXA WHERE CODIGO = @p0", id)));
        Assert.Equal(DBNull.Value, _db.Sql("SELECT SALDOFINALINFORMADO FROM CAIXA WHERE CODIGO = @p0", id));

        Assert.False((await Json(await client.GetAsync("api/v1/cashregister/current"))).GetProperty("isOpen").GetBoolean());
        // With no register open, both closing and listing movements answer 400 rather than an
        // empty result.
        Assert.Equal(HttpStatusCode.BadRequest, (await Close(client, 0m)).StatusCode);                      // none open
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("api/v1/cashregister/movements")).StatusCode);
    }

    [Fact]
    public async Task A_divergent_close_needs_the_permission_or_an_administrator()
    {
        // This client holds only the open/close permission, not the divergent-close one.
        var cashier = await _db.ClientWithAsync(Permissions.AbrirFecharCaixa);
        await cashier.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 50m });

        // A close with no informed balance is refused outright.
        Assert.Equal(HttpStatusCode.BadRequest, (await Close(cashier, null)).StatusCode);                   // no balance informed
        // The register opened with 50, so informing 40 is divergent, and with no authorizer
        // credentials the close answers 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await Close(cashier, 40m)).StatusCode);                    // divergent, nobody authorizes
        // Two users share a password but differ in role, so a wrong password can be told apart
        // from a role that cannot authorize.
        _db.AddUser("gerente", "chefe", "Administrador");
        _db.AddUser("garcomx", "chefe", "Colaborador");
        // Both attempts answer 401: the administrator with the wrong password and the collaborator
        // with the right one.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Close(cashier, 40m, "gerente", "errada")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Close(cashier, 40m, "garcomx", "chefe")).StatusCode);

        // Correct administrator credentials authorize the close. The row then keeps both the
        // computed 50 and the informed 40, so the gap of 10 stays recorded.
        var closed = await Close(cashier, 40m, "gerente", "chefe");
        Assert.Equal(HttpStatusCode.OK, closed.StatusCode);
        var id = (await Json(closed)).GetProperty("id").GetInt32();
        Assert.Equal(50m, Convert.ToDecimal(_db.Sql("SELECT SALDOFINAL FROM CAIXA WHERE CODIGO = @p0", id)));
        Assert.Equal(40m, Convert.ToDecimal(_db.Sql("SELECT SALDOFINALINFORMADO FROM CAIXA WHERE CODIGO = @p0", id)));

        // Holding "close divergent" the cashier closes alone.
        var trusted = await _db.ClientWithAsync(Permissions.AbrirFecharCaixa, Permissions.FecharCaixaDivergente);
        // This register opens at 20 and 15 is informed, a gap of 5, yet it closes with 200 and no
        // administrator.
        await trusted.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 20m });
        Assert.Equal(HttpStatusCode.OK, (await Close(trusted, 15m)).StatusCode);
    }

    [Fact]
    public async Task Permissions_decide_who_opens_closes_sees_the_balance_and_the_movements()
    {
        // A client with no permissions can still read the current state but is told it cannot open
        // or close. Opening, closing and movements each answer 401 for it.
        var waiter = await _db.ClientWithAsync();
        var current = await Json(await waiter.GetAsync("api/v1/cashregister/current"));
        Assert.False(current.GetProperty("canOpenClose").GetBoolean());
        Assert.Equal(HttpStatusCode.Unauthorized, (await waiter.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 0m })).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Close(waiter, 0m)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await waiter.GetAsync("api/v1/cashregister/movements")).StatusCode);

        // The restricted opener works in simplified mode: no balance, no history, no movements.
        var restricted = await _db.ClientWithAsync(Permissions.AbrirFecharCaixaRestrito);
        Assert.Equal(HttpStatusCode.Created, (await restricted.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 30m })).StatusCode);
        current = await Json(await restricted.GetAsync("api/v1/cashregister/current"));
        Assert.True(current.GetProperty("isOpen").GetBoolean());
        Assert.True(current.GetProperty("isSimplifiedMode").GetBoolean());
        Assert.False(current.GetProperty("canViewBalance").GetBoolean());
        // Both balances are sent as JSON null rather than left out, which is why GetProperty still
        // finds them.
        Assert.Equal(JsonValueKind.Null, current.GetProperty("initialBalance").ValueKind);
        Assert.Equal(JsonValueKind.Null, current.GetProperty("currentBalance").ValueKind);
        Assert.Equal(HttpStatusCode.Unauthorized, (await restricted.GetAsync("api/v1/cashregister/movements")).StatusCode);

        // Adding the restricted balance permission reveals the balance: an opening of 25 with no
        // payments gives 25.
        var seesBalance = await _db.ClientWithAsync(Permissions.AbrirFecharCaixaRestrito, Permissions.VisualizarSaldoCaixaRestrito);
        await seesBalance.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 25m });
        Assert.Equal(25m, (await Json(await seesBalance.GetAsync("api/v1/cashregister/current"))).GetProperty("currentBalance").GetDecimal());

        var admin = await _db.AuthorizedClientAsync();
        // A negative opening balance fails with 400 even for the fully authorized client.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = -1m })).StatusCode);
        // A client from CreateClient carries no credentials, so even reading the current register
        // answers 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync("api/v1/cashregister/current")).StatusCode);
    }
}
