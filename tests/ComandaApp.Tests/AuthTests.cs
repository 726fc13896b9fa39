/*
 * Checks the API's login against users written straight into the test database. A right login
 * yields a bearer token that the users endpoint requires. A wrong password, an unknown login or a
 * user without permission gets 401. All tests of the class share one ApiFactory database, so each
 * test uses logins of its own.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace ComandaApp.Tests;

public class AuthTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;
    private readonly HttpClient _client;

    public AuthTests(ApiFactory factory)
    {
        _factory = factory;
        _client = factory.CreateClient();
    }

    private Task<HttpResponseMessage> Login(string login, string password) =>
        _client.PostAsJsonAsync("api/v1/auth/login", new { username = login, password });

    [Fact]
    public async Task Health_answers_healthy()
    {
        var response = await _client.GetAsync("api/health");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("Healthy", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Login_returns_a_token_that_lists_the_users()
    {
        _factory.AddUser("garcom1", "s3nha", "Administrador");

        // The login is sent as Garcom1 while garcom1 was stored, so this passes only if the login
        // matches regardless of case.
        var response = await Login("Garcom1", "s3nha");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var token = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString();
        Assert.False(string.IsNullOrEmpty(token));

        var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/users");
        // A new request message is built for the second call because an HttpRequestMessage cannot
        // be sent twice.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _client.SendAsync(request)).StatusCode);
        request = new HttpRequestMessage(HttpMethod.Get, "api/v1/users");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var users = await _client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, users.StatusCode);
        Assert.Contains("garcom1", await users.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Login_refuses_a_wrong_password_an_unknown_user_and_a_user_without_permission()
    {
        _factory.AddUser("garcom2", "certa", "Administrador");
        var waiter = _factory.AddUser("garcom3", "certa", "Colaborador");

        Assert.Equal(HttpStatusCode.Unauthorized, (await Login("garcom2", "errada")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Login("ninguem", "certa")).StatusCode);
        // A Colaborador with no ACESSO row is refused despite the right password; once permission
        // 53 is inserted below, the same login succeeds.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Login("garcom3", "certa")).StatusCode);

        _factory.Sql("INSERT INTO ACESSO (USUARIO, PERMISSAO) VALUES (@p0, 53)", waiter);
        Assert.Equal(HttpStatusCode.OK, (await Login("garcom3", "certa")).StatusCode);
    }
}
