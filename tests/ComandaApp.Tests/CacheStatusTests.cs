/*
 * Exercises the cache, version and status endpoints through the shared ApiFactory. The cache
 * service is taken from the API's own container, so a test can fill and read the cache directly
 * and compare it with what the endpoints report. Authorized calls use the client from
 * ClientWithAsync, and the 401 checks use a plain client.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Api.Logging.Interfaces;
using ComandaApp.Domain.Services.Cache;
using ComandaApp.Domain.Services.Cache.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace ComandaApp.Tests;

/// <summary>
/// The cache endpoints (api/v1/cache) on the API's one cache, and the status and version endpoints
/// (api/status, api/version) on the configuration the POS keeps.
/// </summary>
public class CacheStatusTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _db;

    public CacheStatusTests(ApiFactory db)
    {
        _db = db;
        // xUnit builds a new instance of the class for each test while the fixture is shared, so
        // Config runs before every test.
        _db.Config();
    }

    private static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        // Every caller expects 200, so any other status fails here before the body is read.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    private static List<string> Keys(JsonElement body) =>
        body.GetProperty("keys").EnumerateArray().Select(k => k.GetString()!).ToList();

    [Fact]
    public async Task Cache_clears_each_catalog_group_and_lists_its_keys()
    {
        var client = await _db.ClientWithAsync();
        var cache = _db.Services.GetRequiredService<ICacheService>();
        async Task Fill()
        {
            // These five keys use category or product 3 and details 7. The breakdown below counts
            // them as 1 category key, 2 product keys (Products and AllProducts), 1 details key and
            // 1 image key, 5 in all.
            foreach (var key in new[] { CacheKeys.Categories(), CacheKeys.Products(3), CacheKeys.AllProducts(3),
                         CacheKeys.ProductDetails(3, 7), CacheKeys.ProductImage(3) })
                await cache.SetAsync(key, new object());
        }
        await Fill();

        var keys = await Json(await client.GetAsync("api/v1/cache/keys"));
        Assert.Equal(5, keys.GetProperty("totalKeys").GetInt32());
        var breakdown = keys.GetProperty("breakdown");
        Assert.Equal((1, 2, 1, 1), (breakdown.GetProperty("categoryKeys").GetInt32(), breakdown.GetProperty("productKeys").GetInt32(),
            breakdown.GetProperty("detailsKeys").GetInt32(), breakdown.GetProperty("imageKeys").GetInt32()));

        Assert.Contains("categorias", (await Json(await client.DeleteAsync("api/v1/cache/categories"))).GetProperty("message").GetString());
        // After the categories delete, categories_all is gone both from the listing and from the
        // cache itself.
        Assert.DoesNotContain("categories_all", Keys(await Json(await client.GetAsync("api/v1/cache/keys"))));
        Assert.Null(cache.Get<object>("categories_all"));

        await Json(await client.DeleteAsync("api/v1/cache/products/details"));
        Assert.DoesNotContain("product_3_details_7", Keys(await Json(await client.GetAsync("api/v1/cache/keys"))));

        await Json(await client.DeleteAsync("api/v1/cache/products/images"));
        // Images and then products are deleted, and the total drops to 0, so the products delete
        // removes the two product keys that remain.
        await Json(await client.DeleteAsync("api/v1/cache/products"));
        Assert.Equal(0, (await Json(await client.GetAsync("api/v1/cache/keys"))).GetProperty("totalKeys").GetInt32());

        await Fill();
        await cache.SetAsync("outra_chave", new object());
        // The cleared array has four entries while all five refilled keys go; only outra_chave,
        // outside the catalog keys, survives.
        var all = await Json(await client.DeleteAsync("api/v1/cache/catalog"));
        Assert.Equal(4, all.GetProperty("cleared").GetArrayLength());
        Assert.Equal(["outra_chave"], Keys(await Json(await client.GetAsync("api/v1/cache/keys"))));
        // The cache lives as long as the shared factory, so the extra key is removed to keep it
        // out of later tests.
        await cache.RemoveAsync("outra_chave");

        var status = await Json(await client.GetAsync("api/v1/cache/status"));
        Assert.Equal("Cache system active", status.GetProperty("status").GetString());
        Assert.Equal("4 hours", status.GetProperty("categoriesExpiration").GetString());

        // Without a token the catalog delete is refused.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().DeleteAsync("api/v1/cache/catalog")).StatusCode);
    }

    [Fact]
    public async Task Version_and_connection_log_answer_without_a_token()
    {
        var anonymous = _db.CreateClient();
        var version = await anonymous.GetAsync("api/version");
        Assert.Equal(HttpStatusCode.OK, version.StatusCode);
        var bare = await version.Content.ReadAsStringAsync();
        // The bare version must start like "1.2", and api/status/version must return exactly the
        // same string in its JSON.
        Assert.Matches(@"^\d+\.\d+", bare);
        Assert.Equal(bare, (await Json(await anonymous.GetAsync("api/status/version"))).GetProperty("version").GetString());

        // The Guid makes the description unique, so the search of the log files below finds this
        // call's entry and not an earlier one.
        var description = "sem rede " + Guid.NewGuid().ToString("N");
        var log = await anonymous.PostAsJsonAsync("api/version/connection-log", new { description });
        Assert.Equal(HttpStatusCode.OK, log.StatusCode);
        var folder = _db.Services.GetRequiredService<ILoggerSettings>().FilePath;
        Assert.Contains(Directory.GetFiles(folder, "*.txt"), f => File.ReadAllText(f).Contains(description));
    }

    [Fact]
    public async Task Fiscal_status_follows_the_nfce_configuration_and_needs_it()
    {
        var client = await _db.ClientWithAsync();
        // With the NFC-e configuration as Config leaves it, fiscal status is inactive and the
        // state is SP.
        var off = await Json(await client.GetAsync("api/status/fiscal"));
        Assert.False(off.GetProperty("active").GetBoolean());
        Assert.Equal("SP", off.GetProperty("state").GetString());

        // Setting UTILIZANFCE and GRAVACPFCNPJPEDIDO turns on both active and saveDocument in the
        // reply.
        _db.Sql("UPDATE CONFIGNFCE SET UTILIZANFCE = 1, GRAVACPFCNPJPEDIDO = 1");
        var on = await Json(await client.GetAsync("api/status/fiscal"));
        Assert.True(on.GetProperty("active").GetBoolean());
        Assert.True(on.GetProperty("saveDocument").GetBoolean());

        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync("api/status/fiscal")).StatusCode);

        // With no CONFIGNFCE row at all, the endpoint answers 500 with a message mentioning NFC.
        _db.Sql("DELETE FROM CONFIGNFCE");
        var missing = await client.GetAsync("api/status/fiscal");
        Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
        Assert.Contains("NFC", await missing.Content.ReadAsStringAsync(), StringComparison.OrdinalIgnoreCase);
    }
}
