/*
 * Drives the order endpoints end to end over HTTP and checks both the replies and the rows they
 * leave in the database, read back with plain SQL. Every test seeds its own categories and
 * products through ApiFactory and uses command numbers no other test uses, since the whole class
 * shares the fixture and its database. Totals throughout add the 10 % service fee on the items
 * that are not exempt from it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Domain.Enums;
using static ComandaApp.Tests.OrderSeed;

namespace ComandaApp.Tests;

/// <summary>
/// The order endpoints (api/v1/orders) through the real use cases and repositories on Firebird:
/// CONFIG has 200 tables and a 10 % service fee, the POS password counter and order origins exist.
/// </summary>
public class OrdersTests : IClassFixture<ApiFactory>
{
    /// <summary>
    /// All tests of the class share this through IClassFixture; it seeds data, opens authorized
    /// clients and runs SQL.
    /// </summary>
    private readonly ApiFactory _db;

    public OrdersTests(ApiFactory db)
    {
        _db = db;
        // xUnit builds a new instance for each test, so the configuration is applied again before
        // every test on the shared database.
        _db.Config();
    }

    /// <summary>
    /// Reads a reply body as a JsonElement so the tests can check properties by the names the API
    /// returns.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response) =>
        await response.Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>
    /// Runs a scalar query and converts the result to decimal; a NULL result makes
    /// Convert.ToDecimal throw rather than yield zero.
    /// </summary>
    private decimal Dec(string sql, params object?[] values) => Convert.ToDecimal(_db.Sql(sql, values));

    [Fact]
    public async Task Create_stores_complements_child_items_flavours_combo_and_observations_and_details_show_them()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category("LANCHES");
        _db.Observation(cat, "SEM CEBOLA");
        var (burger, burgerD) = _db.Product("BURGER", 20m, cat);
        var (bacon, baconD) = _db.Product("BACON", 3m, cat, type: 3);
        var (fries, friesD) = _db.Product("BATATA", 8m, cat);
        // The fries become the option of an accompaniment question on the burger. The child item
        // below names that question and option, and this is how its price of 5 replaces the
        // product's 8.
        var (question, option) = _db.WizardOption(burgerD, "ACOMPANHAMENTO", friesD, promoPrice: 5m);
        var size = _db.PizzaSize("PIZZA", "GRANDE");
        var (calab, calabD) = _db.Product("CALABRESA", 40m, cat, size: size);
        var (marg, margD) = _db.Product("MARGUERITA", 50m, cat, size: size);
        var (combo, comboD) = _db.Product("COMBO 1", 30m, cat, type: 4);
        var (soda, sodaD) = _db.Product("REFRI", 6m, cat);
        var snack = _db.ComboItem(comboD, "LANCHE", (burgerD, 18m));
        var drink = _db.ComboItem(comboD, "BEBIDA", (sodaD, 4m));

        // numberTable is the command number, which OpenOrderOf and the details number use, while
        // tableNumber is the table stored in NUMEROMESA. The burger line carries a complement and
        // a wizard child, the pizza line two half flavours, and the combo line one product per
        // combo slot.
        var response = await client.PostAsJsonAsync("api/v1/orders/create", new
        {
            orderId = 0, numberTable = 11, tableNumber = 3, peopleQuantity = 3, observation = "ANIVERSARIO",
            items = new object[]
            {
                new { productId = burger, productDetailId = burgerD, quantity = 1m, freeObservation = "SEM CEBOLA, bem passado",
                      complements = new[] { new { productId = bacon, productDetailId = baconD, quantity = 2 } },
                      childItems = new[] { new { productId = fries, productDetailId = friesD, quantity = 1, questionId = question, optionId = option } } },
                new { productId = 0, productDetailId = calabD, quantity = 1m,
                      customFlavors = new[] { new { productId = calab, productDetailId = calabD, quantity = 0.5m },
                                              new { productId = marg, productDetailId = margD, quantity = 0.5m } } },
                new { productId = combo, productDetailId = comboD, quantity = 1m, productTypeId = 4,
                      comboItems = new[] { new { comboItemId = snack, productId = burger, productDetailId = burgerD, quantity = 1 },
                                           new { comboItemId = drink, productId = soda, productDetailId = sodaD, quantity = 1 } } },
            }
        });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var order = _db.OpenOrderOf(11);

        // Lines: burger 20 + bacon 2x3 + fries at the option's promo price 5; pizza halves at the higher price
        // (PIZZAVALORMAIOR) 2x25; combo slots at their combo prices 18 + 4.
        (int Type, string Name, decimal Item, decimal Total, bool Child) Line(string name) =>
            (Convert.ToInt32(_db.Sql("SELECT CODIGOITEMPEDIDOTIPO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = @p1", order, name)),
             name,
             Dec("SELECT VALORITEM FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = @p1", order, name),
             Dec("SELECT VALORTOTAL FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = @p1", order, name),
             _db.Sql("SELECT CODIGOPAI FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = @p1", order, name) is not DBNull);
        // Each Line reads one column per query by product name, and Child is true when CODIGOPAI
        // is set. The burger total of 31 includes its children: 20 plus bacon 6 plus fries 5.
        Assert.Equal((1, "BURGER", 20m, 31m, false), Line("BURGER"));
        Assert.Equal((2, "BACON", 6m, 6m, true), Line("BACON"));
        Assert.Equal((1, "BATATA", 5m, 5m, true), Line("BATATA"));
        // The pizza line itself is priced 0 and totals its two halves, 25 plus 25; the combo line
        // likewise totals its slots, 18 plus 4.
        Assert.Equal((6, "PIZZA GRANDE - 2 Sabores", 0m, 50m, false), Line("PIZZA GRANDE - 2 Sabores"));
        Assert.Equal((7, "1/2 CALABRESA", 25m, 25m, true), Line("1/2 CALABRESA"));
        Assert.Equal((7, "1/2 MARGUERITA", 25m, 25m, true), Line("1/2 MARGUERITA"));
        Assert.Equal((3, "COMBO 1", 0m, 22m, false), Line("COMBO 1"));
        // The two combo slots are stored as two lines of their own type, and the chosen option is
        // recorded against the fries line.
        Assert.Equal(2, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND CODIGOITEMPEDIDOTIPO = 4", order)));
        Assert.Equal(option, Convert.ToInt32(_db.Sql(
            "SELECT W.CODIGOWIZARDOPCAO FROM ITEMPEDIDOWIZARDOPCAO W JOIN ITENSPEDIDO I ON I.CODIGO = W.CODIGOITEMPEDIDO WHERE I.NOMEPRODUTO = 'BATATA' AND I.CODIGOPEDIDO = @p0", order)));

        // The order: items 103, service 10 % of them, people, name, table and origin of the mobile app.
        Assert.Equal(103m, Dec("SELECT VALORTOTALITENS FROM PEDIDOS WHERE CODIGO = @p0", order));
        // 103 is 31 + 50 + 22; the 10 % fee on it gives 10.3, so the order total is 113.3.
        Assert.Equal(10.3m, Dec("SELECT TOTALSERVICO FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(113.3m, Dec("SELECT VALORTOTAL FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal("ANIVERSARIO", _db.OrderColumn(order, "NOME"));
        Assert.Equal(3, Convert.ToInt32(_db.OrderColumn(order, "QUANTIDADEPESSOAS")));
        Assert.Equal(3, Convert.ToInt32(_db.OrderColumn(order, "NUMEROMESA")));
        Assert.Equal(2, Convert.ToInt32(_db.OrderColumn(order, "CODIGOPEDIDOORIGEM")));

        // The details list only the three top-level lines. The free observation was split into the
        // registered SEM CEBOLA and the remaining text.
        var details = await Json(await client.GetAsync($"api/v1/orders/details/{order}"));
        Assert.Equal(11, details.GetProperty("number").GetInt32());
        Assert.Equal("Aberto", details.GetProperty("informations").GetProperty("status").GetString());
        var items = details.GetProperty("items");
        Assert.Equal(3, items.GetArrayLength());
        var first = items[0];
        Assert.Equal("BURGER", first.GetProperty("productName").GetString());
        Assert.Equal("SEM CEBOLA", first.GetProperty("observation").GetProperty("list")[0].GetString());
        Assert.Equal("bem passado", first.GetProperty("observation").GetProperty("free").GetString());
        Assert.Equal("BACON", first.GetProperty("complements")[0].GetProperty("productName").GetString());
        Assert.Equal("BATATA", first.GetProperty("primaryChildItems")[0].GetProperty("productName").GetString());
        // The pizza line lists its two halves as its child items.
        Assert.Equal(2, items[1].GetProperty("primaryChildItems").GetArrayLength());
        var summary = details.GetProperty("summary");
        Assert.Equal(103m, summary.GetProperty("itemsValue").GetDecimal());
        Assert.Equal(113.3m, summary.GetProperty("totalValue").GetDecimal());
    }

    [Fact]
    public async Task An_order_sent_with_one_item_line_is_among_the_pos_open_orders_with_a_tag_it_processes()
    {
        var client = await _db.AuthorizedClientAsync();
        var (soup, soupD) = _db.Product("CALDO VERDE", 12m, _db.Category());
        // Under NOT IN a NULL tag leaves the row out, so the check below needs the new order to
        // hold an actual tag value.
        var order = await _db.OpenOrderAsync(client, 21, Item(soup, soupD, 1m));

        // The tag condition of 010's clsPedidos.ListarPedidosAbertos, which leaves out a NULL tag.
        Assert.Equal("M-P2", _db.Sql("SELECT TRIM(TAG) FROM PEDIDOS WHERE CODIGO = @p0 AND TAG NOT IN('M-NV', 'M-C')", order));
    }

    [Fact]
    public async Task Adding_to_the_open_order_and_cloning_an_item_update_the_totals()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (burger, burgerD) = _db.Product("X-SALADA", 20m, cat);
        var (soda, sodaD) = _db.Product("SUCO", 6m, cat);
        // The first line carries the free text sem tomate, which the clone must copy.
        var order = await _db.OpenOrderAsync(client, 12, Item(burger, burgerD, 1m, "sem tomate"));

        // Passing the existing orderId adds to that order instead of opening another, and
        // observation is stored as the order's NOME.
        var added = await client.PostAsJsonAsync("api/v1/orders/create", new
        {
            orderId = order, numberTable = 12, peopleQuantity = 2, observation = "JOAO",
            items = new[] { Item(soda, sodaD, 2m) }
        });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        // 20 plus two sodas at 6 gives 32, and 32 plus 10 % service gives 35.2.
        Assert.Equal(32m, Dec("SELECT VALORTOTALITENS FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(35.2m, Dec("SELECT VALORTOTAL FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal("JOAO", _db.OrderColumn(order, "NOME"));

        var burgerItem = _db.Sql("SELECT CODIGO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = 'X-SALADA'", order);
        // Cloning the burger adds another 20: items 52, service 5.2, total 57.2.
        var clone = await client.PostAsync($"api/v1/orders/{order}/items/{burgerItem}/clone", null);
        Assert.Equal(HttpStatusCode.OK, clone.StatusCode);
        Assert.Equal(2, Convert.ToInt32(_db.Sql(
            "SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = 'X-SALADA' AND DETALHES = 'sem tomate'", order)));
        Assert.Equal(52m, Dec("SELECT VALORTOTALITENS FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(5.2m, Dec("SELECT TOTALSERVICO FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(57.2m, Dec("SELECT VALORTOTAL FROM PEDIDOS WHERE CODIGO = @p0", order));

        // An item of another order is refused, an unknown one is not found.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync($"api/v1/orders/{order + 1000}/items/{burgerItem}/clone", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync($"api/v1/orders/{order}/items/999999/clone", null)).StatusCode);
    }

    [Fact]
    public async Task A_deleted_line_does_not_count_towards_a_free_item_promotion()
    {
        var client = await _db.AuthorizedClientAsync();
        var (cookie, cookieD) = _db.Product("COOKIE", 5m, _db.Category());
        // A promotion for the cookie of type Item Grátis with quantity 2, with COMANDAMOBILE set
        // and TOTEM not.
        var promo = _db.Sql(@"INSERT INTO PROMOCAO (DATAINSERT, STATUS, NOME, COMANDAMOBILE, TOTEM)
                 VALUES (CURRENT_TIMESTAMP, 'Ativa', 'LEVE 2', 1, 0) RETURNING CODIGO");
        _db.Sql(@"INSERT INTO PROMOCAOPRODUTODETALHE (CODIGOPROMOCAO, CODIGOPRODUTODETALHE, VALORQTDPROMOCIONAL, TIPO, DATAINSERT)
                 VALUES (@p0, @p1, 2, 'Item Grátis', CURRENT_TIMESTAMP)", promo, cookieD);
        var order = await _db.OpenOrderAsync(client, 22, Item(cookie, cookieD, 1m));
        // Soft-deletes the first cookie line; if it still counted, the next cookie would be the
        // second of the pair.
        _db.Sql("UPDATE ITENSPEDIDO SET DATADELETE = CURRENT_TIMESTAMP WHERE CODIGOPEDIDO = @p0", order);

        var added = await client.PostAsJsonAsync("api/v1/orders/create",
            new { orderId = order, numberTable = 22, items = new[] { Item(cookie, cookieD, 1m) } });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        // Only the live line is read. It keeps the full price of 5, which shows the deleted line
        // was not counted toward the promotion.
        Assert.Equal(5m, Dec("SELECT VALORUNITARIO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND DATADELETE IS NULL", order));
    }

    [Fact]
    public async Task Recent_items_list_the_waiters_own_lines_newest_first()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (water, waterD) = _db.Product("AGUA", 4m, cat);
        var (beer, beerD) = _db.Product("CERVEJA", 12m, cat);
        var order = await _db.OpenOrderAsync(client, 13, Item(water, waterD, 2m));
        // Waits over a second so the two lines get distinct registration times even if those are
        // kept to whole seconds, which fixes the newest-first order the asserts expect.
        await Task.Delay(1100);
        await client.PostAsJsonAsync("api/v1/orders/create",
            new { orderId = order, numberTable = 13, items = new[] { Item(beer, beerD, 1m, "gelada") } });

        var recent = await Json(await client.GetAsync("api/v1/orders/recentItems"));
        // Two entries, one per line, newest first: the beer with its observation, then the water
        // with quantity 2.
        Assert.Equal(2, recent.GetArrayLength());
        Assert.Equal(order, recent[0].GetProperty("orderId").GetInt32());
        Assert.Equal(13, recent[0].GetProperty("tableNumber").GetInt32());
        Assert.Equal("CERVEJA", recent[0].GetProperty("item").GetProperty("productName").GetString());
        Assert.Equal("gelada", recent[0].GetProperty("item").GetProperty("observation").GetString());
        Assert.Equal("AGUA", recent[1].GetProperty("item").GetProperty("productName").GetString());
        Assert.Equal(2m, recent[1].GetProperty("item").GetProperty("quantity").GetDecimal());

        // A second authorized client gets an empty list, so these lines are not listed for other
        // clients.
        var other = await _db.AuthorizedClientAsync();
        Assert.Equal(0, (await Json(await other.GetAsync("api/v1/orders/recentItems"))).GetArrayLength());
    }

    [Fact]
    public async Task Changing_the_table_links_the_commands_of_the_same_table()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (water, waterD) = _db.Product("AGUA TONICA", 5m, cat);
        var first = await _db.OpenOrderAsync(client, 14, Item(water, waterD, 1m));
        var second = await _db.OpenOrderAsync(client, 15, Item(water, waterD, 2m));

        // Both commands move to table 40, which links them.
        Assert.Equal(HttpStatusCode.NoContent, (await client.PatchAsJsonAsync($"api/v1/orders/{first}/table", new { tableNumber = 40 })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await client.PatchAsJsonAsync($"api/v1/orders/{second}/table", new { tableNumber = 40 })).StatusCode);
        Assert.Equal(40, Convert.ToInt32(_db.OrderColumn(second, "NUMEROMESA")));

        // The list for the first command shows only the other one: 2 waters at 5 make 10, plus 10
        // % service, so 11.
        var same = (await Json(await client.GetAsync($"api/v1/orders/{first}/same-table"))).GetProperty("orders");
        Assert.Equal(1, same.GetArrayLength());
        Assert.Equal(second, same[0].GetProperty("orderId").GetInt32());
        Assert.Equal(15, same[0].GetProperty("number").GetInt32());
        Assert.Equal(11m, same[0].GetProperty("totalAmount").GetDecimal());

        // Null unlinks the table; then no other command shares it.
        Assert.Equal(HttpStatusCode.NoContent, (await client.PatchAsJsonAsync($"api/v1/orders/{second}/table", new { tableNumber = (int?)null })).StatusCode);
        Assert.Equal(DBNull.Value, _db.OrderColumn(second, "NUMEROMESA"));
        Assert.Equal(0, (await Json(await client.GetAsync($"api/v1/orders/{first}/same-table"))).GetProperty("orders").GetArrayLength());

        // An unknown order is not found, both for the table change and for the same-table list.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PatchAsJsonAsync("api/v1/orders/999999/table", new { tableNumber = 1 })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/v1/orders/999999/same-table")).StatusCode);
    }

    [Fact]
    public async Task Fees_and_discounts_are_read_and_stored_by_value_or_percentage_on_the_service_base()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (steak, steakD) = _db.Product("PICANHA", 20m, cat);
        var (cover, coverD) = _db.Product("COUVERT", 10m, cat, serviceExempt: true);
        var order = await _db.OpenOrderAsync(client, 16, Item(steak, steakD, 1m), Item(cover, coverD, 1m));

        // The service fee is charged on the items that are not exempt: 10 % of 20.
        Assert.Equal(2m, Dec("SELECT TOTALSERVICO FROM PEDIDOS WHERE CODIGO = @p0", order));
        // The total of 32 is items 30 plus service 2.
        Assert.Equal(32m, Dec("SELECT VALORTOTAL FROM PEDIDOS WHERE CODIGO = @p0", order));
        var fees = await Json(await client.GetAsync($"api/v1/orders/{order}/fees-discounts"));
        Assert.True(fees.GetProperty("canApply").GetBoolean());
        // itemsValue counts the exempt cover, while serviceBaseValue leaves it out.
        Assert.Equal(30m, fees.GetProperty("itemsValue").GetDecimal());
        Assert.Equal(20m, fees.GetProperty("serviceBaseValue").GetDecimal());
        Assert.Equal(2m, fees.GetProperty("serviceValue").GetDecimal());
        Assert.Equal(10m, fees.GetProperty("servicePercentage").GetDecimal());
        Assert.Equal(0m, fees.GetProperty("discountValue").GetDecimal());

        // A discount given as a value gets its percentage of the items (3 of 30 = 10 %).
        var discount = await client.PutAsJsonAsync($"api/v1/orders/{order}/fees-discounts", new { option = 1, field = 1, amount = 3m });
        // In these calls option picks discount (1) or service fee (2), and field picks value (1)
        // or percentage (2), so this call set the discount by value.
        Assert.Equal(HttpStatusCode.NoContent, discount.StatusCode);
        Assert.Equal(3m, Dec("SELECT TOTALDESCONTO FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(10m, Dec("SELECT PERCENTUALDESCONTO FROM PEDIDOS WHERE CODIGO = @p0", order));

        // A service fee given as a percentage gets its value on the service base (15 % of 20 = 3).
        var service = await client.PutAsJsonAsync($"api/v1/orders/{order}/fees-discounts", new { option = 2, field = 2, amount = 15m });
        Assert.Equal(HttpStatusCode.NoContent, service.StatusCode);
        Assert.Equal(3m, Dec("SELECT TOTALSERVICO FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(15m, Dec("SELECT PERCENTUALTAXASERVICO FROM PEDIDOS WHERE CODIGO = @p0", order));
        // Changing the service fee leaves the discount of 3 in place.
        Assert.Equal(3m, Dec("SELECT TOTALDESCONTO FROM PEDIDOS WHERE CODIGO = @p0", order));

        // A fresh read reports both values and both percentages as stored.
        fees = await Json(await client.GetAsync($"api/v1/orders/{order}/fees-discounts"));
        Assert.Equal(3m, fees.GetProperty("serviceValue").GetDecimal());
        Assert.Equal(15m, fees.GetProperty("servicePercentage").GetDecimal());
        Assert.Equal(3m, fees.GetProperty("discountValue").GetDecimal());
        Assert.Equal(10m, fees.GetProperty("discountPercentage").GetDecimal());
    }

    [Fact]
    public async Task Fees_and_discounts_refuse_what_their_rules_forbid()
    {
        var admin = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (steak, steakD) = _db.Product("FRALDINHA", 40m, cat);
        var (cover, coverD) = _db.Product("COUVERT ARTISTICO", 10m, cat, serviceExempt: true);
        var order = await _db.OpenOrderAsync(admin, 17, Item(steak, steakD, 1m));
        var coverOnly = await _db.OpenOrderAsync(admin, 18, Item(cover, coverD, 1m));

        // Without both "tables and commands" and "apply discount" the waiter reads but cannot change.
        var waiter = await _db.ClientWithAsync(Permissions.MesasComandas);
        Assert.False((await Json(await waiter.GetAsync($"api/v1/orders/{order}/fees-discounts"))).GetProperty("canApply").GetBoolean());
        Assert.Equal(HttpStatusCode.Unauthorized,
            (await waiter.PutAsJsonAsync($"api/v1/orders/{order}/fees-discounts", new { option = 1, field = 1, amount = 1m })).StatusCode);
        // With both permissions the same change goes through, setting the discount to 1.
        var allowed = await _db.ClientWithAsync(Permissions.MesasComandas, Permissions.AplicarDesconto);
        Assert.Equal(HttpStatusCode.NoContent,
            (await allowed.PutAsJsonAsync($"api/v1/orders/{order}/fees-discounts", new { option = 1, field = 1, amount = 1m })).StatusCode);

        async Task<HttpStatusCode> Put(int id, int option, int field, decimal amount) =>
            (await admin.PutAsJsonAsync($"api/v1/orders/{id}/fees-discounts", new { option, field, amount })).StatusCode;
        Assert.Equal(HttpStatusCode.BadRequest, await Put(order, 1, 1, -5m));       // negative discount
        // With items 40 and service 4, a discount of 100 would bring the total to -56.
        Assert.Equal(HttpStatusCode.BadRequest, await Put(order, 1, 1, 100m));      // total below zero
        Assert.Equal(HttpStatusCode.BadRequest, await Put(order, 3, 1, 1m));        // unknown option
        Assert.Equal(HttpStatusCode.BadRequest, await Put(coverOnly, 2, 2, 10m));   // every item exempt from service
        Assert.Equal(HttpStatusCode.NotFound, await Put(999999, 1, 1, 1m));
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("api/v1/orders/999999/fees-discounts")).StatusCode);
        // Only the permitted discount of 1 was stored; every refused call left it unchanged.
        Assert.Equal(1m, Dec("SELECT TOTALDESCONTO FROM PEDIDOS WHERE CODIGO = @p0", order));
    }

    [Fact]
    public async Task Finish_closes_a_paid_order_processed_by_the_pos_and_refuses_otherwise()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (fish, fishD) = _db.Product("TILAPIA", 20m, cat, kitchenItem: 'S');
        var order = await _db.OpenOrderAsync(client, 19, Item(fish, fishD, 1m));
        // 20 plus 10 % service.
        Assert.Equal(22m, Dec("SELECT VALORTOTAL FROM PEDIDOS WHERE CODIGO = @p0", order));

        async Task<HttpResponseMessage> Finish(int id) => await client.PostAsJsonAsync("api/v1/orders/finish", new { orderId = id });

        // The POS agent has not taken the new order yet (tag, kitchen printing).
        Assert.Equal(HttpStatusCode.BadRequest, (await Finish(order)).StatusCode);
        // Marks the order as taken by the POS agent, which the first refusal required.
        _db.ProcessedByAgent(order);
        // Not paid yet.
        Assert.Equal(HttpStatusCode.BadRequest, (await Finish(order)).StatusCode);

        // The cash register is opened before paying, and the payment covers the full 22.
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/v1/cashregister/open", new { initialBalance = 0m })).StatusCode);
        var pay = await client.PostAsJsonAsync("api/v1/payments",
            new { orderId = order, totalValue = 22m, paymentItem = new { paymentMethodId = 1, value = 22m } });
        Assert.Equal(HttpStatusCode.Created, pay.StatusCode);

        var finished = await Finish(order);
        Assert.True(finished.IsSuccessStatusCode, await finished.Content.ReadAsStringAsync());
        // Finishing sets the close date and the closed status, and the details then show Fechado.
        Assert.NotEqual(DBNull.Value, _db.OrderColumn(order, "DATAFECHAMENTO"));
        Assert.Equal((short)OrderStatus.Cerrada, Convert.ToInt16(_db.OrderColumn(order, "STATUSPEDIDO")));
        var details = await Json(await client.GetAsync($"api/v1/orders/details/{order}"));
        Assert.Equal("Fechado", details.GetProperty("informations").GetProperty("status").GetString());

        Assert.Equal(HttpStatusCode.BadRequest, (await Finish(order)).StatusCode);    // already closed
        Assert.Equal(HttpStatusCode.NotFound, (await Finish(999999)).StatusCode);
        // Zero is refused as invalid instead of being looked up.
        Assert.Equal(HttpStatusCode.BadRequest, (await Finish(0)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("api/v1/orders/finish",
            new { orderId = order, documentNumber = "123", documentType = 1 })).StatusCode);   // a CPF has 11 digits
    }

    [Fact]
    public async Task Create_answers_its_errors_and_keeps_only_the_items_it_could_record()
    {
        var client = await _db.AuthorizedClientAsync();
        var cat = _db.Category();
        var (cake, cakeD) = _db.Product("BOLO", 9m, cat);
        var (pie, pieD) = _db.Product("TORTA", 12m, cat, stock: 1m);

        async Task<HttpResponseMessage> Create(object body) => await client.PostAsJsonAsync("api/v1/orders/create", body);
        var cakeItem = new[] { Item(cake, cakeD, 1m) };

        // Each of these is refused before anything is stored: no items, command numbers 0 and 201
        // outside the 200 the configuration allows, zero people, and an order that does not exist.
        Assert.Equal(HttpStatusCode.BadRequest, (await Create(new { orderId = 0, numberTable = 20, items = Array.Empty<object>() })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await Create(new { orderId = 0, numberTable = 0, items = cakeItem })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await Create(new { orderId = 0, numberTable = 201, items = cakeItem })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await Create(new { orderId = 0, numberTable = 20, peopleQuantity = 0, items = cakeItem })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Create(new { orderId = 999999, numberTable = 20, items = cakeItem })).StatusCode);

        // An unknown product: nothing recorded, the new order is marked deleted.
        var unknown = await Create(new { orderId = 0, numberTable = 20, items = new[] { Item(cake, 999999, 1m) } });
        // The whole create fails with one error, but the order it opened is kept and marked
        // deleted.
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        var body = await Json(unknown);
        Assert.Equal(1, body.GetProperty("errors").GetArrayLength());
        // MAX(CODIGO) picks the latest order on command 20, the one this failed create opened.
        var deleted = Convert.ToInt32(_db.Sql("SELECT MAX(CODIGO) FROM PEDIDOS WHERE NUMERO = 20"));
        Assert.NotEqual(DBNull.Value, _db.OrderColumn(deleted, "DATADELETE"));
        Assert.Equal((short)OrderStatus.Eliminado, Convert.ToInt16(_db.OrderColumn(deleted, "STATUSPEDIDO")));

        // One line recorded, one refused for lack of stock: partial answer (207), the order keeps the cake.
        var partial = await Create(new { orderId = 0, numberTable = 20, items = new[] { Item(cake, cakeD, 1m), Item(pie, pieD, 2m) } });
        // 207 answers a create that recorded some lines but not all: the pie needs 2 with only 1
        // in stock.
        Assert.Equal((HttpStatusCode)207, partial.StatusCode);
        var partialBody = await Json(partial);
        Assert.Contains("sucesso: 1", partialBody.GetProperty("statusMessage").GetString());
        Assert.Contains("estoque negativo", partialBody.GetProperty("errors")[0].GetString());
        var order = _db.OpenOrderOf(20);
        // The order holds only the cake, and the pie's stock is untouched.
        Assert.Equal(9m, Dec("SELECT VALORTOTALITENS FROM PEDIDOS WHERE CODIGO = @p0", order));
        Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = 'TORTA'", order)));
        Assert.Equal(1m, Dec("SELECT ESTOQUEATUAL FROM PRODUTODETALHE WHERE CODIGO = @p0", pieD));

        // The table now holds an open order: a second new order on it is refused; one pie is in stock.
        Assert.Equal(HttpStatusCode.BadRequest, (await Create(new { orderId = 0, numberTable = 20, items = cakeItem })).StatusCode);
        // Adding one pie to the existing order takes the stock to 0 and records a movement of -1.
        Assert.Equal(HttpStatusCode.Created, (await Create(new { orderId = order, numberTable = 20, items = new[] { Item(pie, pieD, 1m) } })).StatusCode);
        Assert.Equal(0m, Dec("SELECT ESTOQUEATUAL FROM PRODUTODETALHE WHERE CODIGO = @p0", pieD));
        Assert.Equal(-1m, Dec("SELECT QTD FROM ESTOQUEMOVIMENTACAO WHERE CODIGOPRODUTODETALHE = @p0", pieD));

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/v1/orders/details/999999")).StatusCode);
        // Zero is refused, an unknown code is not found, and a client without authorization is
        // refused outright.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("api/v1/orders/details/0")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _db.CreateClient().GetAsync($"api/v1/orders/details/{order}")).StatusCode);
    }
}
