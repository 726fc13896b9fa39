using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Infrastructure.Security;
using Tests.Shared;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace ComandaApp.Tests;

/// <summary>
/// Starts the real API (its own Program and AddApiServices) on a fresh Firebird database made
/// from database/schema.sql, so each test class fills the data it needs itself.
/// </summary>
public sealed class ApiFactory : WebApplicationFactory<ComandaApp.Api.Program>
{
    private readonly TestDatabase _database = new("comanda-test");

    public string ConnectionString => _database.ConnectionString;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:FirebirdConnection", ConnectionString);
    }

    /// <summary>Runs one statement with positional parameters (@p0, @p1, …) and returns the first column.</summary>
    public object? Sql(string sql, params object?[] values) => _database.Sql(sql, values!);

    /// <summary>Inserts a user (with its contact) as the POS would and returns its id.</summary>
    public int AddUser(string login, string password, string type)
    {
        var contact = Convert.ToInt32(Sql("INSERT INTO CONTATOS (NOME) VALUES (@p0) RETURNING CODIGO", login.ToUpper()));
        return Convert.ToInt32(Sql(
            "INSERT INTO USUARIOS (LOGIN, TIPO, SENHA, CODIGOCONTATO) VALUES (@p0, @p1, @p2, @p3) RETURNING CODIGO",
            login, type, new PasswordEncryption().Encrypt(password), contact));
    }

    /// <summary>A client carrying the token that login gives a new administrator.</summary>
    public async Task<HttpClient> AuthorizedClientAsync()
    {
        var login = "adm" + Guid.NewGuid().ToString("N")[..8];
        AddUser(login, "senha", "Administrador");
        var client = CreateClient();
        var response = await client.PostAsJsonAsync("api/v1/auth/login", new { username = login, password = "senha" });
        response.EnsureSuccessStatusCode();
        var token = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        _database.Dispose();
    }
}
