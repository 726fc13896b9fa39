/*
 * Builds the Firebird SQL used to read orders and to clear the integration JSON stored for them.
 * CommandQuery results carry only select and from text with no where clause, plus an Aliases list
 * pairing each table with its alias in that text. ISqlCmd results carry named SqlCmdParam
 * parameters, and SqlExecData results carry FbParameter parameters for updates. Lists of order
 * codes are expanded into one parameter per code by CriarComandoComCodigos. The JSON clearing
 * updates and CreateSelecaoPedidoRemoverJson test the same null and empty-string conditions, so a
 * cleared order drops out of that select.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
  using System.Collections.Generic;
  using System.Text;
  using Consumer.Abstractions.Data.Sql;
  using FirebirdSql.Data.FirebirdClient;
  using CALVONO.Common.Data.Command;
  using CALVONO.Common.Data.Command.Sql;

  public static class PedidoQuery
  {
    /// <summary>
    /// This value is written inside single quotes in the delivery select, so it must not contain a
    /// single quote or the SQL text breaks.
    /// </summary>
    public const string SeparadorFormasPagamento = "|";

    /// <summary>
    /// Selects every order, since no filter is in the text. NOME comes out as OBSERVACAOPEDIDO.
    /// </summary>
    public static CommandQuery CreateSelecaoPedido()
    {
      var sqlCmd = "" +
          "select " +
          "  p.CODIGO, " +
          "  p.NUMERO, " +
          "  p.DATAABERTURA, " +
          "  p.DATAFECHAMENTO, " +
          "  p.DATADELETE, " +
          "  p.SENHA, " +
          "  p.CONTASOLICITADA, " +
          "  p.NOME as OBSERVACAOPEDIDO, " +
          "  p.VALORTOTALITENS, " +
          "  p.VALORTOTAL " +
          "from PEDIDOS p ";

      return new CommandQuery
      {
        SqlText = sqlCmd,
        Aliases = new List<NameAlias>
        {
          new NameAlias("PEDIDOS", "p"),
        }
      };
    }

    /// <summary>
    /// The inner joins to DELIVERY and PEDIDOORIGEM drop orders lacking either row. The left joins
    /// keep the order when entry type, address, delivery group, courier or integration data is
    /// missing, leaving those columns null. If PEDIDOGRUPOENTREGA or ORDERINTEGRATIONLOCALLINK has
    /// several rows for one order, that order repeats once per row.
    /// </summary>
    public static CommandQuery CreateSelecaoPedidoDelivery()
    {
      // d.NUMERO is renamed ENDNUMERO because p.NUMERO already takes NUMERO. Each subquery uses
      // list(distinct ...) to join one order's payment method descriptions with
      // SeparadorFormasPagamento, cast to varchar(5000). DESCRICOESPAGAMENTOS covers payments not
      // deleted, and DESCRICOESPAGAMENTOSPREVISTOS covers planned payments neither deleted nor
      // effected. Example: two payments by one method and one by another give two descriptions
      // joined by the separator. With no matching rows, the column is null.
      var sqlCmd = "" +
          "select " +
          "  p.CODIGO, " +
          "  p.NUMERO, " +
          "  p.DATAABERTURA, " +
          "  p.DATAFECHAMENTO, " +
          "  p.DATADELETE, " +
          "  p.SENHA, " +
          "  p.CONTASOLICITADA, " +
          "  p.NOME as OBSERVACAOPEDIDO, " +
          "  p.VALORENTREGA, " +
          "  p.VALORTOTALITENS, " +
          "  p.VALORTOTAL, " +
          "  p.TOTALDESCONTO, " +
          "  p.CODIGOCOLABORADOR as CODIGOENTREGADOR, " +
          "  p.CODIGOPEDIDOORIGEM, " +
          "  pge.CODIGOGRUPOENTREGA, " +
          "  d.NOME, " +
          "  d.FONEPRINCIPAL, " +
          "  d.ENDERECO, " +
          "  d.BAIRRO, " +
          "  d.CIDADE, " +
          "  d.CEP, " +
          "  d.UF, " +
          "  d.COMPLEMENTO, " +
          "  d.REFERENCIA, " +
          "  d.NUMERO as ENDNUMERO, " +
          "  d.STATUS, " +
          "  d.CODIGOTIPOENTREGA, " +
          "  d.CODIGOTAXAENTREGA, " +
          "  d.AGENDADO, " +
          "  d.PREPAROPREVISTOEM, " +
          "  d.PREPAROINICIADOEM, " +
          "  d.SAIUENTREGAEM, " +
          "  d.PRONTOPARARETIRADAEM, " +
          "  d.ENTREGAPREVISTAEM, " +
          "  d.ENTREGUEEM, " +
          "  d.RETIRADAPREVISTAEM, " +
          "  d.RETIRADOEM, " +
          "  d.CODIGOCONTATO as CODIGOCONTATOCLIENTE, " +
          "  d.OBSERVACAO as OBSERVACAODELIVERY, " +
          "  te.DESCRICAO as DESCRICAOTIPOENTREGA, " +
          "  ent.NOME as NOMEENTREGADOR, " +
          "  ende.LAT, " +
          "  ende.LON, " +
          "  oi.DISPLAYID, " +
          "  orig.DESCRICAO as DESCRICAOORIGEM, " +
          "  dhp.NAME as PROVIDERNAME, " +
          "  ( " +
          "    select cast(list(distinct fp.DESCRICAO, " + "'" + SeparadorFormasPagamento + "'" + ") as varchar(5000)) " +
          "    from PAGAMENTOS pg " +
          "    inner join FORMASPAGAMENTO fp on fp.CODIGO = pg.CODIGOFORMAPAGAMENTO " +
          "    where pg.CODIGOPEDIDO = p.CODIGO and pg.DATADELETE is null " +
          "  ) as DESCRICOESPAGAMENTOS, " +
          "  ( " +
          "    select cast(list(distinct fp.DESCRICAO, " + "'" + SeparadorFormasPagamento + "'" + ") as varchar(5000)) " +
          "    from PAGAMENTOSPREVISTOS pp " +
          "    inner join FORMASPAGAMENTO fp on fp.CODIGO = pp.CODIGOFORMAPAGAMENTO " +
          "    where pp.CODIGOPEDIDO = p.CODIGO and pp.DATADELETE is null and pp.DATAEFETIVACAO is null " +
          "  ) as DESCRICOESPAGAMENTOSPREVISTOS " +
          "from PEDIDOS p " +
          "inner join DELIVERY d on d.CODIGOPEDIDO = p.CODIGO " +
          "inner join PEDIDOORIGEM orig on orig.CODIGO = p.CODIGOPEDIDOORIGEM " +
          "left join TIPOENTREGA te on te.CODIGO = d.CODIGOTIPOENTREGA " +
          "left join ENDERECO ende on ende.CODIGO = d.CODIGOENDERECO " +
          "left join PEDIDOGRUPOENTREGA pge on pge.CODIGOPEDIDO = p.CODIGO " +
          "left join CONTATOS ent on ent.CODIGO = p.CODIGOCOLABORADOR " +
          "left join ORDERINTEGRATIONLOCALLINK oilink on oilink.LOCALORDERID = p.CODIGO " +
          "left join ORDERINTEGRATION oi on oi.ID = oilink.ORDERINTEGRATIONID " +
          "left join DELIVERYHUBPROVIDER dhp on dhp.ID = oi.PROVIDERORIGIN ";

      // One entry per alias used in the text, so a new join needs its own entry here to keep the
      // list complete.
      return new CommandQuery
      {
        SqlText = sqlCmd,
        Aliases = new List<NameAlias>
        {
          new NameAlias("PEDIDOS", "p"),
          new NameAlias("DELIVERY", "d"),
          new NameAlias("PEDIDOORIGEM", "orig"),
          new NameAlias("TIPOENTREGA", "te"),
          new NameAlias("ENDERECO", "ende"),
          new NameAlias("PEDIDOGRUPOENTREGA", "pge"),
          new NameAlias("CONTATOS", "ent"),
          new NameAlias("ORDERINTEGRATIONLOCALLINK", "oilink"),
          new NameAlias("ORDERINTEGRATION", "oi"),
          new NameAlias("DELIVERYHUBPROVIDER", "dhp"),
        }
      };
    }

    /// <summary>
    /// Returns the order code and stored JSON from MELDANIAPEDIDO for the given orders, skipping
    /// rows whose JSON is null.
    /// </summary>
    public static ISqlCmd CreateSelecaoJsonMeldaNia(IReadOnlyCollection<int> codigosPedido)
    {
      return CriarComandoComCodigos(@"
select 
  mdp.CODIGOPEDIDOCONSUMER as CODIGOPEDIDO,
  mdp.JSON
from MELDANIAPEDIDO mdp
where 
  mdp.JSON is not null and
  mdp.CODIGOPEDIDOCONSUMER in ({0}) ",
        codigosPedido);
    }

    /// <summary>
    /// Reaches the processed JSON through the link table. An order linked to several integrations,
    /// or an integration with several JSON rows, yields several rows.
    /// </summary>
    public static ISqlCmd CreateSelecaoJsonDeliveryHub(IReadOnlyCollection<int> codigosPedido)
    {
      return CriarComandoComCodigos(@"
select 
  oilink.LOCALORDERID as CODIGOPEDIDO,
  oijson.PROCESSEDJSON as JSON
from ORDERINTEGRATIONLOCALLINK oilink
inner join ORDERINTEGRATIONJSON oijson on oijson.ORDERINTEGRATIONID = oilink.ORDERINTEGRATIONID
where 
  oijson.PROCESSEDJSON is not null and
  oilink.LOCALORDERID in ({0}) ",
        codigosPedido);
    }

    /// <summary>
    /// Lists the code and description of every payment method, without a filter.
    /// </summary>
    public static ISqlCmd CreateSelecaoDescricaoFormasPagamento()
    {
      return new SqlCmd("" +
        "select " +
        "  CODIGO, " +
        "  DESCRICAO " +
        "from FORMASPAGAMENTO");
    }

    private static ISqlCmd CriarComandoComCodigos(string sqlFormato, IReadOnlyCollection<int> codigos)
    {
      var cmd = new SqlCmd();
      var parametros = new List<string>();

      foreach (var codigo in codigos)
      {
        // Count is read before Add, so numbering starts at 0 and follows the order in which codes
        // are enumerated.
        var nomeParametro = $"@Codigo{parametros.Count}";
        parametros.Add(nomeParametro);

        cmd.Parameters.Add(new SqlCmdParam(nomeParametro, codigo));
      }

      cmd.SqlText = string.Format(
        sqlFormato,
        string.Join(", ", parametros));

      return cmd;
    }

    /// <summary>
    /// Selects only the code of every order, under alias p.
    /// </summary>
    public static CommandQuery CreateSelecaoPedidoCodigo()
    {
      var sqlCmd = $"select " +
        $"  p.CODIGO " +
        $"from PEDIDOS p";

      return new CommandQuery
      {
        SqlText = sqlCmd,
        Aliases = new List<NameAlias>
        {
          new NameAlias("PEDIDOS", "p"),
        }
      };
    }

    /// <summary>
    /// first 1 is Firebird's row limit, so at most one code comes back. With no order by, which row
    /// that is is left to the database.
    /// </summary>
    public static CommandQuery CreateSelecaoPedidoCodigoPrimeiro()
    {
      var sqlCmd = $"select " +
        $"  first 1 p.CODIGO " +
        $"from PEDIDOS p";

      return new CommandQuery
      {
        SqlText = sqlCmd,
        Aliases = new List<NameAlias>
        {
          new NameAlias("PEDIDOS", "p"),
        }
      };
    }

    /// <summary>
    /// The inner select is wrapped as derived table tbl, so conditions added later refer to tbl
    /// columns. It keeps delivery orders that still hold integration JSON: non-null JSON in
    /// IFOODPEDIDO or MELDANIAPEDIDO, or non-empty ORIGINALJSON and PROCESSEDJSON in
    /// ORDERINTEGRATIONJSON. Since &lt;&gt; is not true for null, a null in either of those two
    /// columns does not match. After the three clearing updates below, an order no longer meets any
    /// of these conditions.
    /// </summary>
    public static CommandQuery CreateSelecaoPedidoRemoverJson()
    {
      var sqlCmd = $"select " +
        $"  CODIGO, " +
        $"  CODIGOPEDIDOORIGEM, " +
        $"  DATAFECHAMENTO " +
        $"from (" +
        $"  select " +
        $"    p.CODIGO, " +
        $"    p.CODIGOPEDIDOORIGEM, " +
        $"    p.DATAFECHAMENTO " +
        $"  from PEDIDOS p " +
        $"  inner join DELIVERY d on d.CODIGOPEDIDO = p.CODIGO " +
        $"  where " +
        $"    (" +
        $"      exists " +
        $"      (" +
        $"        select 1" +
        $"        from IFOODPEDIDO ifp" +
        $"        where " +
        $"          ifp.CODIGOPEDIDOCONSUMER = p.CODIGO and " +
        $"          ifp.JSON is not null" +
        $"      ) or " +
        $"      exists " +
        $"      (" +
        $"        select 1" +
        $"        from MELDANIAPEDIDO mdp" +
        $"        where " +
        $"          mdp.CODIGOPEDIDOCONSUMER = p.CODIGO and " +
        $"          mdp.JSON is not null" +
        $"     ) or " +
        $"      exists " +
        $"      (" +
        $"        select 1" +
        $"        from ORDERINTEGRATIONLOCALLINK oilink" +
        $"        join ORDERINTEGRATIONJSON oijson on oijson.ORDERINTEGRATIONID = oilink.ORDERINTEGRATIONID" +
        $"        where " +
        $"          oilink.LOCALORDERID = p.CODIGO and " +
        $"          oijson.ORIGINALJSON <> '' and " +
        $"          oijson.PROCESSEDJSON <> ''" +
        $"      )" +
        $"   )" +
        $") tbl ";

      // Pairs the name Pedidos with tbl, the only table alias visible to the outer select.
      return new CommandQuery
      {
        SqlText = sqlCmd,
        Aliases = new List<NameAlias>
        {
          new NameAlias("Pedidos", "tbl"),
        }
      };
    }

    /// <summary>
    /// Selects the code of every order item, under alias ip.
    /// </summary>
    public static CommandQuery CreateSelecaoItensPedido()
    {
      var sqlCmd = $"select " +
        $"  ip.CODIGO " +
        $"from ITENSPEDIDO ip";

      return new CommandQuery
      {
        SqlText = sqlCmd,
        Aliases = new List<NameAlias>
        {
          new NameAlias("ITENSPEDIDO", "ip"),
        }
      };
    }

    /// <summary>
    /// Reads TAG for one order code. No row comes back when the code does not exist.
    /// </summary>
    public static ISqlCmd CreateSelecaoTag(int codPedido)
    {
      var sql = new StringBuilder();

      sql.Append("select ");
      sql.Append("  TAG ");
      sql.Append("from PEDIDOS ");
      sql.Append("where ");
      sql.Append("  CODIGO = @Codigo ");

      var cmd = new SqlCmd(sql.ToString());
      cmd.Parameters.Add(new SqlCmdParam("@Codigo", codPedido));

      return cmd;
    }

    /// <summary>
    /// Reads CONTASOLICITADA for one order code. No row comes back when the code does not exist.
    /// </summary>
    public static ISqlCmd CreateSelecaoContaSolicitada(int codPedido)
    {
      var sql = new StringBuilder();

      sql.Append("select ");
      sql.Append("  CONTASOLICITADA ");
      sql.Append("from PEDIDOS ");
      sql.Append("where ");
      sql.Append("  CODIGO = @Codigo ");

      var cmd = new SqlCmd(sql.ToString());
      cmd.Parameters.Add(new SqlCmdParam("@Codigo", codPedido));

      return cmd;
    }

    /// <summary>
    /// Reads the code, DATAFECHAMENTO and NOTAEMITIDA of one order. An unknown code gives no row.
    /// </summary>
    public static ISqlCmd CreateSelecaoEstadoFechamento(int codPedido)
    {
      var sql = new StringBuilder();

      sql.Append("select ");
      sql.Append("  CODIGO, DATAFECHAMENTO, NOTAEMITIDA ");
      sql.Append("from PEDIDOS ");
      sql.Append("where ");
      sql.Append("  CODIGO = @Codigo ");

      var cmd = new SqlCmd(sql.ToString());
      cmd.Parameters.Add(new SqlCmdParam("@Codigo", codPedido));

      return cmd;
    }

    /// <summary>
    /// The text is fixed and takes no parameters.
    /// </summary>
    public static ISqlCmd CreateSelecaoSenhaUnica()
    {
      var sql = new StringBuilder();

      sql.Append("SELECT NOVASENHA FROM GERASENHAUNICA");

      return new SqlCmd(sql.ToString());
    }

    public static ISqlCmd CreateSelecaoMaisComprado(int codCliente, System.DateTime inicioEm, int primeiros)
    {
      var cmd = new SqlCmd(@"
select first @Pegar
  ip.CODIGOPRODUTODETALHE, 
  count(QUANTIDADE) as QTDCOMPRA
from ITENSPEDIDO ip
inner join PEDIDOS ped on ped.CODIGO = ip.CODIGOPEDIDO
where
  ped.CODIGOCONTATOCLIENTE = @CodigoCliente and
  ped.DATAABERTURA >= @InicioEm and
  ped.DATADELETE is null and
  ip.DATADELETE is null and
  ip.CODIGOITEMPEDIDOTIPO in (1, 3, 5, 7)
group by
  ip.CODIGOPRODUTODETALHE
order by
  QTDCOMPRA desc; ");

      cmd.Parameters.Add(new SqlCmdParam("@CodigoCliente", codCliente));
      cmd.Parameters.Add(new SqlCmdParam("@InicioEm", inicioEm));
      cmd.Parameters.Add(new SqlCmdParam("@Pegar", primeiros));

      return cmd;
    }

    /// <summary>
    /// Sets ORIGINALJSON and PROCESSEDJSON to empty strings on every ORDERINTEGRATIONJSON row
    /// linked to the order through ORDERINTEGRATIONLOCALLINK. Rows where either column is already
    /// empty are not touched.
    /// </summary>
    public static SqlExecData<FbParameter> ObterLimpezaJsonOrderIntegration(int codPedido)
    {
      var sql = new StringBuilder();
      sql.Append("update ORDERINTEGRATIONJSON set ");
      sql.Append("  ORIGINALJSON = '', ");
      sql.Append("  PROCESSEDJSON = '' ");
      sql.Append("where ");
      sql.Append("  exists ");
      sql.Append("  ( ");
      sql.Append("    select 1 ");
      sql.Append("    from ORDERINTEGRATIONLOCALLINK oll ");
      sql.Append("    where ");
      sql.Append("      oll.LOCALORDERID = @CodPedido and ");
      // The update table has no alias, so the correlated subquery names ORDERINTEGRATIONJSON in
      // full to tie each link to the row being updated.
      sql.Append("      oll.ORDERINTEGRATIONID = ORDERINTEGRATIONJSON.ORDERINTEGRATIONID ");
      sql.Append("  ) and ");
      sql.Append("  ORIGINALJSON <> '' and ");
      sql.Append("  PROCESSEDJSON <> '' ");

      var codPedidoParam = new FbParameter("@CodPedido", codPedido);

      return new SqlExecData<FbParameter>(sql.ToString())
      {
        Parameters =
        {
          codPedidoParam,
        }
      };
    }

    /// <summary>
    /// Sets IFOODPEDIDO.JSON to null for the order. The is-not-null test limits the update to rows
    /// that still hold JSON, so a second run changes no rows.
    /// </summary>
    public static SqlExecData<FbParameter> ObterLimpezaJsonIFood(int codPedido)
    {
      var sql = new StringBuilder();
      sql.Append("update IFOODPEDIDO set ");
      sql.Append("  JSON = null ");
      sql.Append("where ");
      sql.Append("   CODIGOPEDIDOCONSUMER = @CodPedido and ");
      sql.Append("   JSON is not null ");

      var codPedidoParam = new FbParameter("@CodPedido", codPedido);

      return new SqlExecData<FbParameter>(sql.ToString())
      {
        Parameters =
        {
          codPedidoParam,
        }
      };
    }

    /// <summary>
    /// Sets MELDANIAPEDIDO.JSON to null for the order, after which CreateSelecaoJsonMeldaNia and
    /// CreateSelecaoPedidoRemoverJson no longer match those rows. Rows already null are not
    /// touched.
    /// </summary>
    public static SqlExecData<FbParameter> ObterLimpezaJsonMeldaNia(int codPedido)
    {
      var sql = new StringBuilder();
      sql.Append("update MELDANIAPEDIDO set ");
      sql.Append("  JSON = null ");
      sql.Append("where ");
      sql.Append("   CODIGOPEDIDOCONSUMER = @CodPedido and ");
      sql.Append("   JSON is not null ");

      var codPedidoParam = new FbParameter("@CodPedido", codPedido);

      return new SqlExecData<FbParameter>(sql.ToString())
      {
        Parameters =
        {
          codPedidoParam,
        }
      };
    }
  }
}
