/*
 * Drives the print API over HTTP, through the real use cases and repositories, against orders
 * seeded straight into the database. Each test seeds an order through the fixture, calls the text,
 * consumption-form, status or reprint endpoints as a logged-in waiter, and checks the JSON
 * together with the ITENSPEDIDO flag that the form endpoints write back. xUnit runs
 * InitializeAsync before every test, so each test gets its own client, category and products. The
 * order of calls inside a test matters, because fetching forms flags the lines it prints and later
 * calls see only lines added after that.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Tests;

/// <summary>
/// The print endpoints (api/v1/print) through the real use cases and repositories on Firebird: the
/// bill text and the consumption forms ("vales") of orders put in the database as the POS keeps them.
/// </summary>
public class PrintTests : IClassFixture<ApiFactory>, IAsyncLifetime
{
    /// <summary>
    /// One fixture instance is shared by every test in the class, so rows from earlier tests stay
    /// in the database. Each test seeds on its own table number to keep its orders apart.
    /// </summary>
    private readonly ApiFactory _db;
    /// <summary>
    /// Assigned in InitializeAsync, which xUnit calls after the constructor and before the test
    /// body, hence the null! initializer.
    /// </summary>
    private HttpClient _waiter = null!;
    private int _waiterId;
    private int _cat;
    /// <summary>
    /// Each tuple holds the product id and its detail id as returned by the fixture. Bacon is
    /// created with type 3 and is later seeded as a child line of the burger.
    /// </summary>
    private (int Product, int Detail) _burger, _bacon, _soda;

    public PrintTests(ApiFactory db)
    {
        _db = db;
        // Runs in the constructor, which xUnit calls for every test, so it runs once per test even
        // though the fixture is shared.
        _db.Config();
    }

    public async Task InitializeAsync()
    {
        _waiter = await _db.ClientWithAsync();
        _waiterId = _waiter.UserId();
        _cat = _db.Category("LANCHONETE");
        _burger = _db.Product("X-BÚRGUER", 20m, _cat);
        _bacon = _db.Product("BACON", 3m, _cat, type: 3);
        _soda = _db.Product("REFRI", 6m, _cat);
    }

    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>
    /// Checks for 200 before reading the body, so a refused call fails as a status mismatch instead
    /// of as a JSON parse error.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>An open order with a burger (x2) plus bacon, a soda (x1.5) and a type-8 line, and returns its id and lines.</summary>
    private (int Order, int Burger, int Bacon, int Soda) SeedOrder(int table)
    {
        // The seeded total of 55 equals 2 × 20 + 2 × 3 + 1.5 × 6, counting the bacon once per
        // burger unit. The bill test asserts this total.
        var order = _db.SeedOrder(table, _waiterId, total: 55m, name: "ANIVERSARIO");
        var burger = _db.SeedOrderItem(order, _burger.Product, _burger.Detail, "X-BÚRGUER", 2m, 20m);
        // Linking the bacon to the burger line with type 2 makes it appear inside each burger form
        // instead of on a form of its own.
        var bacon = _db.SeedOrderItem(order, _bacon.Product, _bacon.Detail, "BACON", 1m, 3m, parent: burger, type: 2);
        var soda = _db.SeedOrderItem(order, _soda.Product, _soda.Detail, "REFRI", 1.5m, 6m);
        // This zero-priced type-8 line is not returned. The status test counts only two pending
        // lines, so neither this line nor the bacon child counts as a pending item.
        _db.SeedOrderItem(order, _soda.Product, _soda.Detail, "TAXA", 1m, 0m, type: 8);
        return (order, burger, bacon, soda);
    }

    /// <summary>
    /// Reads the printed flag of one line. The `as string` cast yields null when the column is
    /// null.
    /// </summary>
    private string? Printed(int item) => _db.Sql("SELECT IMPRESSOFICHACONSUMO FROM ITENSPEDIDO WHERE CODIGO = @p0", item) as string;

    [Fact]
    public async Task Bill_text_carries_the_header_the_lines_and_the_total()
    {
        var (order, _, _, _) = SeedOrder(51);
        // The company name set here contains an accented letter, and the asserts look for plain
        // letters. The bill text is therefore expected to strip accents, as also seen with
        // X-BÚRGUER becoming X-BURGUER.
        _db.Sql("UPDATE CONFIG SET RAZAOSOCIAL = 'RESTAURANTE DO ZÉ LTDA'");

        var text = await Json(await _waiter.GetAsync($"api/v1/print/text/{order}"));
        Assert.True(text.GetProperty("success").GetBoolean());
        // With no printWidth given, the text is laid out at 48 columns.
        Assert.Equal(48, text.GetProperty("printWidth").GetInt32());
        var content = text.GetProperty("printContent").GetString()!;
        Assert.Contains("RESTAURANTE DO ZE LTDA", content);
        Assert.Contains("NAO E DOCUMENTO FISCAL", content);
        Assert.Contains("X-BURGUER", content);
        Assert.Contains("REFRI", content);
        Assert.Contains("ANIVERSARIO", content);
        Assert.Contains("MESA 51", content);
        Assert.Matches(@"TOTAL A PAGAR: +55,00", content);
        // No line may exceed the width. Splitting on Environment.NewLine assumes the server ends
        // lines the same way.
        Assert.All(content.Split(Environment.NewLine), line => Assert.True(line.Length <= 48, line));

        // printWidth is a paper width: 58 maps to 32 columns and 80 maps to 48.
        var narrow = await Json(await _waiter.GetAsync($"api/v1/print/text/{order}?printWidth=58"));
        Assert.Equal(32, narrow.GetProperty("printWidth").GetInt32());
        Assert.Equal(48, (await Json(await _waiter.GetAsync($"api/v1/print/text/{order}?printWidth=80"))).GetProperty("printWidth").GetInt32());
    }

    [Fact]
    public async Task Consumption_forms_print_once_per_unit_and_then_only_what_is_new()
    {
        var (order, burger, bacon, soda) = SeedOrder(52);

        var status = await Json(await _waiter.GetAsync($"api/v1/print/consumption-forms/{order}/status"));
        // Only the burger and the soda are pending. The bacon child and the type-8 line do not
        // count.
        Assert.Equal(2, status.GetProperty("pendingCount").GetInt32());
        Assert.Empty(status.GetProperty("printedItems").EnumerateArray());

        var forms = await Json(await _waiter.GetAsync($"api/v1/print/consumption-forms/{order}?printWidth=58"));
        Assert.Equal(32, forms.GetProperty("printWidth").GetInt32());
        var texts = forms.GetProperty("forms").EnumerateArray().Select(f => f.GetString()!).ToList();
        // Three forms: the burger with quantity 2 gets one "VALE 1" form per unit, each carrying
        // its bacon, and the fractional 1.5 soda gets a single "VALE 1.5" form.
        Assert.Equal(3, texts.Count);
        Assert.Equal(2, texts.Count(t => t.Contains("X-BURGUER") && t.Contains("VALE 1") && t.Contains("BACON")));
        Assert.Single(texts, t => t.Contains("REFRI") && t.Contains("VALE 1.5"));
        Assert.All(texts, t => Assert.Contains("LANCHONETE", t));
        Assert.All(texts, t => Assert.Contains($"[Ped.: {order} ", t));
        // Printing flags every printed line with "S", including the bacon child.
        Assert.Equal(["S", "S", "S"], new[] { burger, bacon, soda }.Select(Printed));

        // Every line is already flagged, so a second call returns no forms.
        Assert.Empty((await Json(await _waiter.GetAsync($"api/v1/print/consumption-forms/{order}"))).GetProperty("forms").EnumerateArray());
        var juice = _db.SeedOrderItem(order, _soda.Product, _soda.Detail, "SUCO", 1m, 8m);
        status = await Json(await _waiter.GetAsync($"api/v1/print/consumption-forms/{order}/status"));
        Assert.Equal(1, status.GetProperty("pendingCount").GetInt32());
        // printedItems lists only top-level lines, burger then soda, and leaves out the bacon
        // child.
        Assert.Equal([burger, soda], status.GetProperty("printedItems").EnumerateArray().Select(i => i.GetProperty("orderItemId").GetInt32()));
        var again = await Json(await _waiter.GetAsync($"api/v1/print/consumption-forms/{order}"));
        Assert.Contains("SUCO", Assert.Single(again.GetProperty("forms").EnumerateArray()).GetString());
        Assert.Equal("S", Printed(juice));
    }

    [Fact]
    public async Task Reprint_needs_the_permission_or_an_administrator_and_an_open_order()
    {
        var (order, burger, _, soda) = SeedOrder(53);
        await Json(await _waiter.GetAsync($"api/v1/print/consumption-forms/{order}"));
        // Local helper that posts a reprint request for this test's order.
        Task<HttpResponseMessage> Reprint(HttpClient client, object body) =>
            client.PostAsJsonAsync($"api/v1/print/consumption-forms/{order}/reprint", body);

        // A waiter without the permission who sends no admin credentials gets 400, not 401.
        Assert.Equal(HttpStatusCode.BadRequest, (await Reprint(_waiter, new { printWidth = 48, orderItemIds = new[] { soda } })).StatusCode);
        var admin = "gerente" + Guid.NewGuid().ToString("N")[..6];
        _db.AddUser(admin, "chefe", "Administrador");
        // Wrong admin credentials give 401.
        Assert.Equal(HttpStatusCode.Unauthorized,
            (await Reprint(_waiter, new { printWidth = 48, orderItemIds = new[] { soda }, adminUsername = admin, adminPassword = "errada" })).StatusCode);

        // Valid admin credentials let the waiter reprint a line that is already flagged.
        var byAdmin = await Json(await Reprint(_waiter, new { printWidth = 48, orderItemIds = new[] { soda }, adminUsername = admin, adminPassword = "chefe" }));
        Assert.Contains("REFRI", Assert.Single(byAdmin.GetProperty("forms").EnumerateArray()).GetString());

        var allowed = await _db.ClientWithAsync(Permissions.ReimpressaoFichas);
        var byPermission = await Json(await Reprint(allowed, new { printWidth = 48, orderItemIds = new[] { burger, soda } }));
        // Reprinting burger and soda splits by unit exactly as the first print did: 2 + 1 = 3
        // forms.
        Assert.Equal(3, byPermission.GetProperty("forms").GetArrayLength());

        // An empty id list is refused even for a user who holds the permission.
        Assert.Equal(HttpStatusCode.BadRequest, (await Reprint(allowed, new { printWidth = 48, orderItemIds = Array.Empty<int>() })).StatusCode);
        // Requesting the bill blocks reprints. Clearing that flag but setting a closing time
        // blocks them too, so the order must be open with no bill requested.
        _db.Sql("UPDATE PEDIDOS SET CONTASOLICITADA = 'S' WHERE CODIGO = @p0", order);
        Assert.Equal(HttpStatusCode.BadRequest, (await Reprint(allowed, new { printWidth = 48, orderItemIds = new[] { soda } })).StatusCode);
        _db.Sql("UPDATE PEDIDOS SET CONTASOLICITADA = 'N', DATAFECHAMENTO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", order);
        Assert.Equal(HttpStatusCode.BadRequest, (await Reprint(allowed, new { printWidth = 48, orderItemIds = new[] { soda } })).StatusCode);
    }

    [Fact]
    public async Task Print_refuses_unknown_missing_deleted_and_busy_orders_and_bad_widths()
    {
        var (busy, _, _, _) = SeedOrder(54);
        // Tagging the order with M-NV makes both print endpoints refuse it.
        _db.Sql("UPDATE PEDIDOS SET TAG = 'M-NV' WHERE CODIGO = @p0", busy);
        var (deleted, _, _, _) = SeedOrder(55);
        _db.Sql("UPDATE PEDIDOS SET DATADELETE = CURRENT_TIMESTAMP WHERE CODIGO = @p0", deleted);

        // An unknown id gives 404 on the text, forms and status endpoints alike.
        foreach (var url in new[] { "api/v1/print/text/999999", "api/v1/print/consumption-forms/999999", "api/v1/print/consumption-forms/999999/status" })
            Assert.Equal(HttpStatusCode.NotFound, (await _waiter.GetAsync(url)).StatusCode);
        // Id 0, widths 29 and 101, the tagged order and the deleted order all give 400.
        foreach (var url in new[] { "api/v1/print/text/0", "api/v1/print/consumption-forms/0/status",
                     $"api/v1/print/text/{busy}?printWidth=29", $"api/v1/print/consumption-forms/{busy}?printWidth=101",
                     $"api/v1/print/text/{busy}", $"api/v1/print/consumption-forms/{busy}",
                     $"api/v1/print/text/{deleted}", $"api/v1/print/consumption-forms/{deleted}" })
            Assert.Equal(HttpStatusCode.BadRequest, (await _waiter.GetAsync(url)).StatusCode);
        // A client with no login gets 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync($"api/v1/print/text/{busy}")).StatusCode);
    }
}
