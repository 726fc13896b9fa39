using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Tests;

/// <summary>
/// Rows the order, payment and cash register jobs read, inserted as the POS would keep them.
/// </summary>
public static class OrderSeed
{
    /// <summary>
    /// The rows read with First/FirstAsync or joined as required that the schema does not bring: the single CONFIG
    /// row (tables up to 200, service fee 10 %), this machine's station, the "other" card operator and four payment
    /// methods.
    /// </summary>
    public static void Config(this ApiFactory db, int serviceFee = 10, string tableOrCommand = "M")
    {
        if (Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM CONFIG")) > 0) return;
        db.Sql(@"INSERT INTO CONFIG (CODIGO, NOMEESTABELECIMENTO, MESAOUCOMANDA, NUMEROFICHAS, TAXASERVICO, UF, CHAVE, TOKEN,
                 CNPJ, IE, AGRUPARITENS, PASTABACKUP, PIZZAVALORMAIOR, USARMAPASDELIVERY, IMPRIMIRCODPRODCUPOMCOZINHA,
                 REMOVERPEDIDOVAZIOAUTOMATICO, IGNORAPRIMEIRODIGITOICBOX, COBRARCOMPLEMENTOPARCIAL, NOMEPRODUTOPERSONALIZADO,
                 ATIVARPRODUTOPERSONALIZADO, MENSAGEMCUPOM1, MENSAGEMCUPOM2, ATRIBUIRUSUARIONOVOPEDIDO, REMOVERCOMPLEMENTOSCUPOM,
                 EXIBIRDOCUMENTOCUPOM, IMPRIMIRCONTAAOMARCARFECHAMENTO, IMPRIMIRCUPOMCANCELAMENTO, REIMPRESSAOMOBILE,
                 REMOVEROBSERVACOESCUPOM, ATRIBUIRUSUNOVOPEDENTREGADOR, IMPORTARPRODUTO)
                 VALUES (1, 'RESTAURANTE', @p0, 200, @p1, 'SP', '', '', '', '', 'S', '', 'S', 'N', 'N', 'S', 'N', 'S', 'PIZZA',
                 'S', '', '', 'S', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N')", tableOrCommand, serviceFee);
        db.Sql("INSERT INTO ESTACAO (NOME, DATAINSERT) VALUES (@p0, CURRENT_TIMESTAMP)", Environment.MachineName);
        db.Sql("INSERT INTO OPERADORACARTAO (CODIGO, CODIGOFISCAL, NOME) VALUES (99, 99, 'OUTROS')");
        foreach (var (id, name, fiscal) in new[] { (1, "DINHEIRO", 1), (3, "CARTAO CREDITO", 3), (4, "CARTAO DEBITO", 4), (18, "PIX", 17) })
            db.Sql("INSERT INTO FORMASPAGAMENTO (CODIGO, ATIVO, DESCRICAO, CODIGOFISCAL, ONLINE) VALUES (@p0, 1, @p1, @p2, 0)", id, name, fiscal);
    }

    /// <summary>A product category (ETIQUETAS) and returns its id.</summary>
    public static int Category(this ApiFactory db, string name = "LANCHES") =>
        Convert.ToInt32(db.Sql("INSERT INTO ETIQUETAS (DESCRICAO, TIPO, ORDEM, CODIGOGUID) VALUES (@p0, 'P', 0, '') RETURNING CODIGO", name));

    /// <summary>
    /// A product with one detail (price, cost; a pizza size when given; stock controlled when a stock is
    /// given) and returns (productId, detailId).
    /// </summary>
    public static (int Product, int Detail) Product(this ApiFactory db, string name, decimal price, int category,
        int type = 1, decimal cost = 0m, int? size = null, decimal? stock = null, char kitchenItem = 'N', bool serviceExempt = false)
    {
        var product = Convert.ToInt32(db.Sql(@"INSERT INTO PRODUTOS (CODIGOETIQUETA, NOME, PRECOVENDA, PRECOCUSTO, ESTOQUEMINIMO,
                 ESTOQUEATUAL, ITEMPORKG, UTILIZANFCE, USACONFIGICMS, CODIGOPERSONALIZADO, ISENTOTAXASERVICO, CODIGOPRODUTOTIPO,
                 PERSONALIZAVEL, COMANDAMOBILE, ORDEM, CARDAPIODIGITAL, MELDANIA, CODIGOGUID, ESTOQUECONTROLADO, DESCONTINUADO,
                 ITEMCOZINHA, CODIGOUNIDADECOMERCIAL)
                 VALUES (@p0, @p1, @p2, @p3, 0, 0, 'N', 0, 0, '0', @p7, @p4, 0, 'S', 0, 'S', 'S', '', @p5, 'N', @p6, 1)
                 RETURNING CODIGO", category, name, price, cost, type, stock.HasValue ? "S" : "N", kitchenItem.ToString(), serviceExempt ? "S" : "N"));
        var detail = Convert.ToInt32(db.Sql(@"INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, PRECOCUSTO, ESTOQUECONTROLADO,
                 ESTOQUEATUAL, CODIGOPRODUTOTAMANHO, DATAINSERT, DESKTOP, COMANDAMOBILE, CARDAPIODIGITAL, MELDANIA, TOTEM, CODIGOGUID)
                 VALUES (@p0, @p1, @p2, @p3, @p4, @p5, CURRENT_TIMESTAMP, 1, 1, 1, 1, 0, '') RETURNING CODIGO",
                 product, price, cost, stock.HasValue ? 1 : 0, stock, size));
        return (product, detail);
    }

    /// <summary>A pizza size of a customized product ("PIZZA" "GRANDE") and returns the size id.</summary>
    public static int PizzaSize(this ApiFactory db, string customized, string size)
    {
        var custom = db.Sql(@"INSERT INTO PRODUTOPERSONALIZADO (DESCRICAO, DATAINSERT, CODIGOGUID)
                 VALUES (@p0, CURRENT_TIMESTAMP, '') RETURNING CODIGO", customized);
        return Convert.ToInt32(db.Sql(@"INSERT INTO PRODUTOTAMANHO (CODIGOPRODUTOPERSONALIZADO, QTDMAXIMAPARTES, DESCRICAO, SIGLA,
                 CODIGOGUID, DATAINSERT) VALUES (@p0, 2, @p1, @p1, '', CURRENT_TIMESTAMP) RETURNING CODIGO", custom, size));
    }

    /// <summary>A question asked for a product detail with one option (the option's detail) and returns their ids.</summary>
    public static (int Question, int Option) WizardOption(this ApiFactory db, int productDetail, string question,
        int optionDetail, decimal? promoPrice = null)
    {
        var q = Convert.ToInt32(db.Sql(@"INSERT INTO WIZARDPERGUNTAS (DESCRICAO, CODIGOGUID, QTDRESPOSTASMIN, QTDRESPOSTASMAX,
                 QTDITENSMIN, QTDITENSMAX, DATAINSERT) VALUES (@p0, '', 0, 1, 0, 1, CURRENT_TIMESTAMP) RETURNING CODIGO", question));
        db.Sql(@"INSERT INTO WIZARD (CODIGOPRODUTODETALHE, CODIGOWIZARDPERGUNTA, DATAINSERT, ORDEM, CODIGOGUID)
                 VALUES (@p0, @p1, CURRENT_TIMESTAMP, 0, '')", productDetail, q);
        var o = Convert.ToInt32(db.Sql(@"INSERT INTO WIZARDOPCOES (CODIGOGUID, CODIGOWIZARDPERGUNTA, CODIGOPRODUTODETALHE, QTDMIN,
                 QTDMAX, MULTIPLODE, PRECOPROMO, DATAINSERT) VALUES ('', @p0, @p1, 0, 1, 1, @p2, CURRENT_TIMESTAMP) RETURNING CODIGO",
                 q, optionDetail, promoPrice));
        return (q, o);
    }

    /// <summary>A slot of a combo with its options (detail, price in the combo) and returns the slot id.</summary>
    public static int ComboItem(this ApiFactory db, int comboDetail, string name, params (int Detail, decimal Price)[] options)
    {
        var slot = Convert.ToInt32(db.Sql(@"INSERT INTO COMBOITEM (NOME, CODIGOPRODUTODETALHE, CODIGOGUID, OBRIGATORIO, DATAINSERT)
                 VALUES (@p0, @p1, '', 1, CURRENT_TIMESTAMP) RETURNING CODIGO", name, comboDetail));
        foreach (var (detail, price) in options)
            db.Sql(@"INSERT INTO COMBOITEMOPCAO (CODIGOCOMBOITEM, CODIGOPRODUTODETALHE, QUANTIDADE, PRECONOCOMBO, CODIGOGUID, DATAINSERT)
                 VALUES (@p0, @p1, 1, @p2, '', CURRENT_TIMESTAMP)", slot, detail, price);
        return slot;
    }

    /// <summary>A ready observation of a category (e.g. "SEM CEBOLA").</summary>
    public static void Observation(this ApiFactory db, int category, string text)
    {
        var id = db.Sql("INSERT INTO OBSERVACOES (DESCRICAO) VALUES (@p0) RETURNING CODIGO", text);
        db.Sql("INSERT INTO ETIQUETASOBSERVACOES (CODIGOETIQUETA, CODIGOOBSERVACAO) VALUES (@p0, @p1)", category, id);
    }

    /// <summary>Marks the order as taken by the POS agent (tag) and its items as printed in the kitchen.</summary>
    public static void ProcessedByAgent(this ApiFactory db, int order)
    {
        db.Sql("UPDATE PEDIDOS SET TAG = 'D' WHERE CODIGO = @p0", order);
        db.Sql("UPDATE ITENSPEDIDO SET IMPRESSO = 'S' WHERE CODIGOPEDIDO = @p0", order);
    }

    /// <summary>A client logged in as a new collaborator holding the mobile access and the given permissions.</summary>
    public static async Task<HttpClient> ClientWithAsync(this ApiFactory db, params Permissions[] permissions)
    {
        var login = "col" + Guid.NewGuid().ToString("N")[..8];
        var user = db.AddUser(login, "senha", "Colaborador");
        foreach (var permission in permissions.Append(Permissions.AcessarComandaMobile).Distinct())
            db.Sql("INSERT INTO ACESSO (USUARIO, PERMISSAO) VALUES (@p0, @p1)", user, (int)permission);
        var client = db.CreateClient();
        var response = await client.PostAsJsonAsync("api/v1/auth/login", new { username = login, password = "senha" });
        response.EnsureSuccessStatusCode();
        var token = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>One line of an order request: a product detail and its quantity.</summary>
    public static object Item(int product, int detail, decimal quantity, string? observation = null) =>
        new { productId = product, productDetailId = detail, quantity, freeObservation = observation };

    /// <summary>Opens an order on a table through the API and returns its id.</summary>
    public static async Task<int> OpenOrderAsync(this ApiFactory db, HttpClient client, int table, params object[] items)
    {
        var response = await client.PostAsJsonAsync("api/v1/orders/create",
            new { orderId = 0, numberTable = table, peopleQuantity = 1, items });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return db.OpenOrderOf(table);
    }

    /// <summary>The open order of a table (command) number.</summary>
    public static int OpenOrderOf(this ApiFactory db, int table) => Convert.ToInt32(db.Sql(
        "SELECT CODIGO FROM PEDIDOS WHERE NUMERO = @p0 AND DATAFECHAMENTO IS NULL AND DATADELETE IS NULL", table));

    /// <summary>One column of an order row.</summary>
    public static object? OrderColumn(this ApiFactory db, int order, string column) =>
        db.Sql($"SELECT {column} FROM PEDIDOS WHERE CODIGO = @p0", order);
}
