/*
 * Exercises the catalog endpoints over HTTP against rows written straight into the POS tables.
 * Besides the HTTP tests, one test calls the product extension methods directly, another calls a
 * promotion extension method, and a third queries the EF Core context. The constructor makes sure
 * commercial unit 1 exists, and InitializeAsync creates the image directory and a client with no
 * extra permissions. The Get helper asserts 200 before parsing. Assertions pick out the rows a
 * test created by id or by name prefix, since the shared database may hold rows from other tests.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ComandaApp.Domain.Entities;
using AppProducts = ComandaApp.Application.Common.Extensions.ProductExtensions;
using DomainProducts = ComandaApp.Domain.Common.Extensions.ProductExtensions;
using DomainPromotions = ComandaApp.Domain.Common.Extensions.PromotionExtensions;

namespace ComandaApp.Tests;

/// <summary>
/// The catalog endpoints (api/v1/catalogs) through the real use cases and repositories on Firebird,
/// on categories, products, sizes, combos, questions, observations and complements put in the
/// database as the POS keeps them. Images come from the configured directory ("images", ".jpg").
/// </summary>
public class CatalogTests : IClassFixture<ApiFactory>, IAsyncLifetime
{
    private readonly ApiFactory _db;
    /// <summary>
    /// Set in InitializeAsync, which xUnit awaits after the constructor and before each test, so it
    /// holds null! until then.
    /// </summary>
    private HttpClient _client = null!;

    public CatalogTests(ApiFactory db)
    {
        _db = db;
        // Runs once per test, because each test gets a new instance of the class.
        _db.Config();
        // The list joins each product to its commercial unit (the POS ships "UN" as unit 1).
        if (Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM UNIDADECOMERCIALIZACAO WHERE CODIGO = 1")) == 0)
            _db.Sql("INSERT INTO UNIDADECOMERCIALIZACAO (CODIGO, SIGLA, DESCRICAO) VALUES (1, 'UN', 'UNIDADE')");
    }

    public async Task InitializeAsync()
    {
        // Creates the directory that image files are written to and looked up in. CreateDirectory
        // does nothing when the directory already exists.
        Directory.CreateDirectory("images");
        _client = await _db.ClientWithAsync();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>
    /// Because the status is asserted first, a failing endpoint stops the test here with its status
    /// rather than at a later property lookup.
    /// </summary>
    private async Task<JsonElement> Get(string url)
    {
        var response = await _client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>
    /// Collects one string property from each array element in the array's order, so names can be
    /// compared either as returned or after Order().
    /// </summary>
    private static List<string> Names(JsonElement list, string property) =>
        list.EnumerateArray().Select(e => e.GetProperty(property).GetString()!).ToList();

    [Fact]
    public async Task Categories_and_products_list_only_what_the_mobile_command_sells()
    {
        // Drinks gets four products, but three are made unsellable below: SUCO loses its mobile
        // flag, CERVEJA is paused and GROSELHA is discontinued. That leaves REFRI as its only
        // counted product.
        var drinks = _db.Category("CAT BEBIDAS");
        var (_, sodaD) = _db.Product("REFRI", 6m, drinks);
        var (_, juiceD) = _db.Product("SUCO", 8m, drinks);
        var (_, beerD) = _db.Product("CERVEJA", 9m, drinks);
        var (_, oldD) = _db.Product("GROSELHA", 3m, drinks);
        // An empty category and one holding only a type 3 product. Neither is expected in the
        // category list.
        var empty = _db.Category("CAT VAZIA");
        var extra = _db.Category("CAT EXTRAS");
        _db.Product("QUEIJO", 2m, extra, type: 3);
        var snacks = _db.Category("CAT LANCHES");
        var (burger, burgerD) = _db.Product("BURGER", 20m, snacks);
        // The type 4 combo is counted in its category like the plain burger, bringing snacks to 2.
        var (combo, comboD) = _db.Product("COMBO 1", 30m, snacks, type: 4);
        _db.Sql("UPDATE PRODUTODETALHE SET COMANDAMOBILE = 0 WHERE CODIGO = @p0", juiceD);
        _db.Sql("UPDATE PRODUTODETALHE SET DATAPAUSADO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", beerD);
        _db.Sql("UPDATE PRODUTOS SET DESCONTINUADO = 'S' WHERE CODIGO = (SELECT CODIGOPRODUTO FROM PRODUTODETALHE WHERE CODIGO = @p0)", oldD);
        // The wizard option on BURGER makes its line report hasQuestions. The combo, with none,
        // reports false.
        _db.WizardOption(burgerD, "PONTO", sodaD);

        var categories = await Get("api/v1/catalogs/categories");
        // Only categories whose description starts with "CAT " are checked, which ignores
        // categories left by other tests.
        var mine = categories.GetProperty("categories").EnumerateArray()
            .Where(c => c.GetProperty("description").GetString()!.StartsWith("CAT ")).ToList();
        Assert.Equal("P", categories.GetProperty("type").GetString());
        // Of the four CAT categories, only the two with a sellable product are listed.
        Assert.Equal(["CAT BEBIDAS", "CAT LANCHES"], mine.Select(c => c.GetProperty("description").GetString()).Order());
        Assert.Equal(1, mine.Single(c => c.GetProperty("id").GetInt32() == drinks).GetProperty("productCount").GetInt32());
        Assert.Equal(2, mine.Single(c => c.GetProperty("id").GetInt32() == snacks).GetProperty("productCount").GetInt32());

        var withProducts = await Get("api/v1/catalogs/categories?includeProducts=true");
        var snackCategory = withProducts.GetProperty("categories").EnumerateArray().Single(c => c.GetProperty("id").GetInt32() == snacks);
        Assert.Equal(["BURGER", "COMBO 1"], Names(snackCategory.GetProperty("products"), "productName").Order());
        // Even with includeProducts, the empty category stays out.
        Assert.DoesNotContain(withProducts.GetProperty("categories").EnumerateArray(), c => c.GetProperty("id").GetInt32() == empty);

        var products = await Get($"api/v1/catalogs/products?categoryId={snacks}");
        Assert.Equal(2, products.GetProperty("totalCount").GetInt32());
        var burgerLine = products.GetProperty("products").EnumerateArray().Single(p => p.GetProperty("productId").GetInt32() == burger);
        Assert.Equal(burgerD, burgerLine.GetProperty("productDetailId").GetInt32());
        Assert.Equal(20m, burgerLine.GetProperty("salePrice").GetDecimal());
        Assert.Equal("CAT LANCHES", burgerLine.GetProperty("categoryName").GetString());
        Assert.True(burgerLine.GetProperty("hasQuestions").GetBoolean());
        var comboLine = products.GetProperty("products").EnumerateArray().Single(p => p.GetProperty("productId").GetInt32() == combo);
        Assert.Equal(4, comboLine.GetProperty("productType").GetInt32());
        Assert.False(comboLine.GetProperty("hasQuestions").GetBoolean());

        // With no category filter the list spans all categories, so the excluded products are
        // checked here.
        var all = Names((await Get("api/v1/catalogs/products")).GetProperty("products"), "productName");
        Assert.Contains("REFRI", all);
        Assert.Contains("BURGER", all);
        Assert.DoesNotContain("SUCO", all);
        Assert.DoesNotContain("CERVEJA", all);
        Assert.DoesNotContain("GROSELHA", all);
        Assert.DoesNotContain("QUEIJO", all);
        // A categoryId of 0 gives the same count as no filter at all.
        Assert.Equal(all.Count, (await Get("api/v1/catalogs/products?categoryId=0")).GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Product_details_bring_questions_observations_complements_flavours_combo_sections_and_image()
    {
        var cat = _db.Category("PIZZAS");
        // Observations hang on the category, so every product in PIZZAS comes back with both of
        // them.
        _db.Observation(cat, "SEM CEBOLA");
        _db.Observation(cat, "BEM ASSADA");
        // The type 3 border is linked below as a complement of CALABRESA only, and its own price
        // of 7 is returned as the additional price.
        var (edge, edgeD) = _db.Product("BORDA CATUPIRY", 7m, cat, type: 3);
        // Both flavours share one pizza size. This makes each an available flavour option of the
        // other and allows two flavour sections.
        var size = _db.PizzaSize("PIZZA", "GRANDE");
        var (calab, calabD) = _db.Product("CALABRESA", 40m, cat, size: size);
        var (marg, margD) = _db.Product("MARGUERITA", 50m, cat, size: size);
        // Links the complement in the POS table with an empty CODIGOGUID.
        _db.Sql("INSERT INTO PRODUTODETALHECOMPLEMENTO (CODIGOPRODUTODETALHE, CODIGOPRODUTODETALHECOMPLEMENTO, CODIGOGUID) VALUES (@p0, @p1, '')", calabD, edgeD);
        var (soda, sodaD) = _db.Product("GUARANA", 6m, cat);
        // The POS keeps a wizard header per product detail that has questions.
        _db.Sql("INSERT INTO PRODUTODETALHEWIZARD (CODIGOPRODUTODETALHE, STATUS, TITULO, DATAINSERT) VALUES (@p0, 1, 'PIZZA', CURRENT_TIMESTAMP)", calabD);
        // Returns the question and option ids that the details must echo back.
        var (question, option) = _db.WizardOption(calabD, "BEBIDA", sodaD);
        var (combo, comboD) = _db.Product("COMBO PIZZA", 45m, cat, type: 4);
        // A combo slot offering both flavours, CALABRESA at no extra and MARGUERITA at 5, expected
        // back as one required section.
        var slot = _db.ComboItem(comboD, "SABOR", (calabD, 0m), (margD, 5m));

        // The image file is named after the product id, not the detail id. The three bytes written
        // encode as AQID in base64, which fixes the expected data URL.
        var image = Path.Combine("images", $"{calab}.jpg");
        await File.WriteAllBytesAsync(image, [1, 2, 3]);
        // The finally block deletes the file even when an assertion fails, so the combo check
        // below and later tests find no stray image.
        try
        {
            var details = await Get($"api/v1/catalogs/products/{calab}/details/{calabD}");
            Assert.Equal(calab, details.GetProperty("productId").GetInt32());
            Assert.Equal(40m, details.GetProperty("salePrice").GetDecimal());
            // Observations come back sorted by name, the reverse of their insertion order.
            Assert.Equal(["BEM ASSADA", "SEM CEBOLA"], Names(details.GetProperty("observations"), "name"));
            var complement = Assert.Single(details.GetProperty("complements").EnumerateArray());
            Assert.Equal((edge, edgeD, "BORDA CATUPIRY", 7m), (complement.GetProperty("productId").GetInt32(),
                complement.GetProperty("productDetailId").GetInt32(), complement.GetProperty("name").GetString(),
                complement.GetProperty("additionalPrice").GetDecimal()));
            var q = Assert.Single(details.GetProperty("questions").EnumerateArray());
            Assert.Equal(question, q.GetProperty("id").GetInt32());
            Assert.Equal(option, Assert.Single(q.GetProperty("options").EnumerateArray()).GetProperty("id").GetInt32());
            // Two flavour sections, with mixing allowed and the highest-priced flavour setting the
            // price; both flavours of the shared size are offered.
            Assert.Equal(2, details.GetProperty("maxFlavorSections").GetInt32());
            Assert.True(details.GetProperty("allowMultipleFlavors").GetBoolean());
            Assert.True(details.GetProperty("useMaxPricedFlavor").GetBoolean());
            Assert.Equal(["CALABRESA", "MARGUERITA"], Names(details.GetProperty("availableFlavorOptions"), "productName"));
            Assert.Equal($"{calab}.jpg", details.GetProperty("image").GetProperty("name").GetString());
            Assert.Equal("data:image/jpg;base64,AQID", details.GetProperty("image").GetProperty("imageData").GetString());

            var alone = await Get($"api/v1/catalogs/products/{calab}/image");
            Assert.Equal("data:image/jpg;base64,AQID", alone.GetProperty("imageData").GetString());
        }
        finally
        {
            File.Delete(image);
        }

        // For the combo, its single slot becomes a section carrying both option prices, flavour
        // sections drop to 1, and with no image file imageData is not a string.
        var comboDetails = await Get($"api/v1/catalogs/products/{combo}/details/{comboD}");
        var section = Assert.Single(comboDetails.GetProperty("comboSections").EnumerateArray());
        Assert.Equal((slot, "SABOR", true), (section.GetProperty("id").GetInt32(), section.GetProperty("name").GetString(),
            section.GetProperty("required").GetBoolean()));
        Assert.Equal([0m, 5m], section.GetProperty("options").EnumerateArray().Select(o => o.GetProperty("additionalPrice").GetDecimal()).Order());
        Assert.Equal(1, comboDetails.GetProperty("maxFlavorSections").GetInt32());
        Assert.False(comboDetails.GetProperty("image").GetProperty("imageData").ValueKind == JsonValueKind.String);

        // The flavour endpoint names the flavour and carries its category's observations and its
        // own complements. MARGUERITA, with no complement linked, has none.
        var flavor = await Get($"api/v1/catalogs/products/{calab}/flavors/{calabD}");
        Assert.Equal("CALABRESA", flavor.GetProperty("name").GetString());
        Assert.Equal(["BEM ASSADA", "SEM CEBOLA"], Names(flavor.GetProperty("observations"), "name"));
        Assert.Equal(["BORDA CATUPIRY"], Names(flavor.GetProperty("complements"), "name"));
        var plain = await Get($"api/v1/catalogs/products/{marg}/flavors/{margD}");
        Assert.Empty(plain.GetProperty("complements").EnumerateArray());
    }

    [Fact]
    public void A_size_detail_is_named_after_its_own_customized_product()
    {
        // One product sold in two sizes of different customized products; the response is for the second.
        ProductDetail Detail(int id, string customized) => new() { Id = id, ProductSize = new() { CustomizedProduct = new() { Description = customized } } };
        var product = new Product { Id = 1, Name = "CALABRESA", ProductDetails = [Detail(1, "PIZZA"), Detail(2, "ESFIHA")] };
        var second = product.ProductDetails.Last();

        // Both the domain and application versions must name the second detail after its own
        // customized product, ESFIHA, not after the first detail's PIZZA.
        Assert.Equal("ESFIHA CALABRESA", DomainProducts.CreateBaseProductResponse(product, second, null).Name);
        Assert.Equal("ESFIHA CALABRESA", AppProducts.CreateBaseProductResponse(product, second, null).Name);
    }

    [Fact]
    public async Task Promotional_prices_and_discounts_keep_their_cents()
    {
        var (burger, burgerD) = _db.Product("BURGER PROMO", 40m, _db.Category("PROMOS"));
        // RETURNING CODIGO makes Sql hand back the new promotion id.
        var promo = _db.Sql(@"INSERT INTO PROMOCAO (DATAINSERT, STATUS, NOME, COMANDAMOBILE, TOTEM)
                 VALUES (CURRENT_TIMESTAMP, 'Ativa', 'CENTAVOS', 1, 0) RETURNING CODIGO");
        // One schedule row for each weekday 0 to 6 covering the whole day, so the promotion is
        // active whenever the test runs.
        for (var day = 0; day < 7; day++)
            _db.Sql(@"INSERT INTO PROMOCAOAGENDA (CODIGOPROMOCAO, DIASEMANA, HORAINICIO, HORAFIM, DATAINSERT)
                 VALUES (@p0, @p1, '00:00', '23:59:59.9999', CURRENT_TIMESTAMP)", promo, day);
        // A Valor row sets 12.5 as the sale price itself, replacing the 40 list price.
        _db.Sql(@"INSERT INTO PROMOCAOPRODUTODETALHE (CODIGOPROMOCAO, CODIGOPRODUTODETALHE, VALORQTDPROMOCIONAL, TIPO, DATAINSERT)
                 VALUES (@p0, @p1, 12.5, 'Valor', CURRENT_TIMESTAMP)", promo, burgerD);

        Assert.Equal(12.5m, (await Get($"api/v1/catalogs/products/{burger}/details/{burgerD}")).GetProperty("salePrice").GetDecimal());
        // The domain's display pricing maps the same row: 12.5% off 40.00 is 35.00.
        var discount = new ComandaApp.Domain.Entities.PromotionProductDetail { PromotionalValueQuantity = 12.5m, Type = "Desconto" };
        Assert.Equal(35m, DomainPromotions.CalculatePromotionalPrice(40m, DomainPromotions.MapperPromotion(discount)));
    }

    [Fact]
    public async Task Unknown_products_give_empty_details_a_missing_image_and_errors_for_missing_ids()
    {
        // An unknown nonzero id still answers 200, with an empty details object whose productId is
        // 0.
        var unknown = await Get("api/v1/catalogs/products/999999/details/999999");
        Assert.Equal(0, unknown.GetProperty("productId").GetInt32());

        // With no file, the image answer keeps the path it looked for, ending in the id and .jpg,
        // and its imageData is null.
        var image = await Get("api/v1/catalogs/products/999999/image");
        Assert.Equal(JsonValueKind.Null, image.GetProperty("imageData").ValueKind);
        Assert.EndsWith("999999.jpg", image.GetProperty("path").GetString());

        // Id 0 is refused, with 400 for the image and 404 for a flavour, unlike the 200 given for
        // an unknown nonzero id.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("api/v1/catalogs/products/0/image")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/v1/catalogs/products/0/flavors/0")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync("api/v1/catalogs/categories")).StatusCode);
    }

    [Fact]
    public async Task Bool_properties_read_filter_and_save_as_the_smallint_columns_the_schema_keeps()
    {
        var cat = _db.Category("ESTOQUE");
        // AGUA is created with a stock of 10 and is expected to be stock controlled; GELO, created
        // without stock, is expected not to be.
        var (_, counted) = _db.Product("AGUA", 3m, cat, stock: 10m);
        var (_, free) = _db.Product("GELO", 1m, cat);
        // A scope of its own gives a fresh ConsumerDbContext taken from the API's service
        // provider.
        using var scope = _db.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<ConsumerDbContext>();
        var ids = new[] { counted, free };

        // Filters on the bool as a plain member, negated, and compared to a captured variable, so
        // each form is checked against the smallint column.
        Assert.Equal([counted], await context.ProductDetails.Where(pd => ids.Contains(pd.Id) && pd.StockControlled).Select(pd => pd.Id).ToListAsync());
        Assert.Equal([free], await context.ProductDetails.Where(pd => ids.Contains(pd.Id) && !pd.StockControlled).Select(pd => pd.Id).ToListAsync());
        var flag = true;
        Assert.Equal([counted], await context.ProductDetails.Where(pd => ids.Contains(pd.Id) && pd.StockControlled == flag).Select(pd => pd.Id).ToListAsync());
        Assert.True((await context.ProductDetails.SingleAsync(pd => pd.Id == counted)).StockControlled);

        // AsTracking has the context track this entity so that SaveChangesAsync writes the change,
        // whatever the context's default.
        var detail = await context.ProductDetails.AsTracking().SingleAsync(pd => pd.Id == free);
        detail.StockControlled = true;
        await context.SaveChangesAsync();
        // The value true is stored as 1 in ESTOQUECONTROLADO.
        Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT ESTOQUECONTROLADO FROM PRODUTODETALHE WHERE CODIGO = @p0", free)));
    }
}
