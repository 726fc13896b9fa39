/*
 * Posts customer creation requests and searches through an authorized client, then reads CONTATOS
 * and ENDERECO back with SQL to check what was stored. The first test follows one customer through
 * creation, a repeat with the same phone, and name searches. The second sends invalid bodies and
 * checks that each is refused and nothing is saved.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace ComandaApp.Tests;

/// <summary>
/// Customers of the orders (api/v1/orders/customer): create and search, on Firebird. No postal code is sent with
/// a valid format, since its address is looked up on outside services.
/// </summary>
public class CustomersTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _db;

    public CustomersTests(ApiFactory db) => _db = db;

    private static async Task<JsonElement> Json(HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    [Fact]
    public async Task Create_stores_a_final_customer_with_a_main_address_and_search_finds_it()
    {
        var client = await _db.AuthorizedClientAsync();

        // A customer with a house number but no postal code. The answer is 200 with the stored
        // customer, not 201.
        var created = await client.PostAsJsonAsync("api/v1/orders/customer/create",
            new { name = "MARIA SILVA", phone = "(11) 99999-8888", email = "maria@exemplo.com", number = "120" });
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        var customer = await Json(created);
        var id = customer.GetProperty("id").GetInt32();
        Assert.Equal("MARIA SILVA", customer.GetProperty("name").GetString());
        Assert.Equal("(11) 99999-8888", customer.GetProperty("phone").GetString());

        // Stored as a contact of type CF. Its address row holds the number and is marked as the
        // main one with PRINCIPAL 1.
        Assert.Equal("CF", _db.Sql("SELECT TIPO FROM CONTATOS WHERE CODIGO = @p0", id));
        Assert.Equal("maria@exemplo.com", _db.Sql("SELECT EMAIL FROM CONTATOS WHERE CODIGO = @p0", id));
        Assert.Equal("120", _db.Sql("SELECT NUMERO FROM ENDERECO WHERE CODIGOCONTATO = @p0", id));
        Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT PRINCIPAL FROM ENDERECO WHERE CODIGOCONTATO = @p0", id)));

        // The same phone names the same customer: no second contact.
        var again = await Json(await client.PostAsJsonAsync("api/v1/orders/customer/create",
            new { name = "MARIA S.", phone = "(11) 99999-8888" }));
        // The different name does not create a second contact: the phone match returns the first
        // id, and only one CONTATOS row holds that phone.
        Assert.Equal(id, again.GetProperty("id").GetInt32());
        Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CONTATOS WHERE FONEPRINCIPAL = '(11) 99999-8888'")));

        // Searching by part of the name finds the customer and returns its stored email too.
        var found = await Json(await client.GetAsync("api/v1/orders/customer/search?search=MARIA"));
        Assert.Equal(1, found.GetArrayLength());
        Assert.Equal(id, found[0].GetProperty("id").GetInt32());
        Assert.Equal("maria@exemplo.com", found[0].GetProperty("email").GetString());

        // Only final customers (CF) are searched: the contacts of users are not.
        _db.AddUser("mariagarcom", "x", "Colaborador");
        // The count stays at 1 after the user is added.
        Assert.Equal(1, (await Json(await client.GetAsync("api/v1/orders/customer/search?search=MARIA"))).GetArrayLength());
        Assert.Equal(0, (await Json(await client.GetAsync("api/v1/orders/customer/search?search=NINGUEM"))).GetArrayLength());
    }

    [Fact]
    public async Task Create_and_search_answer_their_errors()
    {
        var client = await _db.AuthorizedClientAsync();

        // Each body below breaks one rule: a blank name, a blank phone, a too-short phone, a
        // malformed email, a three-digit postal code, or a number with a letter. Every one answers
        // 400.
        async Task<HttpStatusCode> Create(object body) =>
            (await client.PostAsJsonAsync("api/v1/orders/customer/create", body)).StatusCode;
        Assert.Equal(HttpStatusCode.BadRequest, await Create(new { name = "", phone = "(11) 98888-7777" }));
        Assert.Equal(HttpStatusCode.BadRequest, await Create(new { name = "JOSE", phone = "" }));
        Assert.Equal(HttpStatusCode.BadRequest, await Create(new { name = "JOSE", phone = "1234" }));
        Assert.Equal(HttpStatusCode.BadRequest, await Create(new { name = "JOSE", phone = "(11) 98888-7777", email = "jose" }));
        Assert.Equal(HttpStatusCode.BadRequest, await Create(new { name = "JOSE", phone = "(11) 98888-7777", postalCode = "123" }));
        Assert.Equal(HttpStatusCode.BadRequest, await Create(new { name = "JOSE", phone = "(11) 98888-7777", number = "12A" }));
        // None of the refused requests left a JOSE contact behind.
        Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CONTATOS WHERE NOME = 'JOSE'")));

        var empty = await client.PostAsJsonAsync("api/v1/orders/customer/create", new { name = "", phone = "(11) 98888-7777" });
        // The errors array of a refused create names the failing field, matched
        // case-insensitively, here Nome for the blank name.
        Assert.Contains("Nome", string.Join(" ", (await Json(empty)).GetProperty("errors").EnumerateArray().Select(e => e.GetString())),
            StringComparison.OrdinalIgnoreCase);

        // Search without its search parameter answers 400, and an unauthenticated client gets 401.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("api/v1/orders/customer/search")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync("api/v1/orders/customer/search?search=A")).StatusCode);
    }
}
