namespace ComandaApp.Tests;

/// <summary>
/// Orders and order lines put straight into the database as the POS keeps them, for the table,
/// print and catalog tests.
/// </summary>
public static class TableSeed
{
    /// <summary>An order on a table (command) number, open unless closed is set, and returns its id.</summary>
    public static int SeedOrder(this ApiFactory db, int number, int user, decimal total = 0m, bool closed = false,
        string? name = null, string tag = "D") =>
        Convert.ToInt32(db.Sql(@"INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, DATAFECHAMENTO, CODIGOUSUARIOCRIADOR, CODIGOCOLABORADOR,
                 VALORTOTAL, VALORTOTALITENS, NOME, TAG, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM)
                 VALUES (@p0, CURRENT_TIMESTAMP, @p1, @p2, @p2, @p3, @p3, @p4, @p5, 1, 2) RETURNING CODIGO",
                 number, closed ? DateTime.Now : null, user, total, name, tag));

    /// <summary>A line of an order (a child line when parent is given) and returns its id.</summary>
    public static int SeedOrderItem(this ApiFactory db, int order, int product, int detail, string name, decimal quantity,
        decimal price, int? parent = null, int type = 1, string printedForm = "N") =>
        Convert.ToInt32(db.Sql(@"INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, CODIGOPRODUTO, CODIGOPRODUTODETALHE, NOMEPRODUTO, QUANTIDADE,
                 VALORUNITARIO, VALORITEM, VALORTOTAL, CODIGOPAI, CODIGOITEMPEDIDOTIPO, IMPRESSOFICHACONSUMO, DATAHORACADASTRO,
                 IMPRESSO, DETALHES, CODIGOPEDIDOORIGEM)
                 VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p5, @p6, @p7, @p8, @p9, CURRENT_TIMESTAMP, 'S', '', 2) RETURNING CODIGO",
                 order, product, detail, name, quantity, price, price * quantity, parent, type, printedForm));

    /// <summary>The user id carried by the login token of a client.</summary>
    public static int UserId(this HttpClient client) =>
        int.Parse(new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(client.DefaultRequestHeaders.Authorization!.Parameter)
            .Claims.First(c => c.Type == "consumer:id").Value);
}
