namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using CALVONO.Common.Data;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Sql;

/// <summary>
/// Query de Item Pedido
/// </summary>
public static class ItemPedidoQuery
{
  /// <summary>
  /// Cria consulta de SqlCmd para seleção dos itens do pedido para validação da promoção
  /// </summary>
  /// <returns>Retorna a consulta SqlCmd se sucesso</returns>
  public static CommandQuery CreateSelecaoItemPedidoValidacaoPromocao()
  {
    // The left joins keep items without a promotion, whose promotion code and type come back null.
    // An item in several promotions gives one row per promotion. The query has no where clause, so
    // callers add filters through the aliases.
    var sqlText =
      "select " +
      "  ip.CODIGO, ip.CODIGOPRODUTODETALHE, " +
      "  ip.QUANTIDADE, ip.DATADELETE, " +
      "  prod.ITEMPORKG, " +
      "  ipp.CODIGOPROMOCAO, ppd.TIPO " +
      "from ITENSPEDIDO ip " +
      "inner join PRODUTODETALHE pd on pd.CODIGO = ip.CODIGOPRODUTODETALHE " +
      "inner join PRODUTOS prod on prod.CODIGO = pd.CODIGOPRODUTO " +
      "left join ITEMPEDIDOPROMOCAO ipp on ipp.CODIGOPROITEMPEDIDO = ip.CODIGO " +
      "left join PROMOCAOPRODUTODETALHE ppd on " +
      "    ppd.CODIGOPROMOCAO = ipp.CODIGOPROMOCAO and " +
      "    ppd.CODIGOPRODUTODETALHE = ip.CODIGOPRODUTODETALHE ";

    return new CommandQuery()
    {
      SqlText = sqlText,
      Aliases =
      [
        new NameAlias("ITENSPEDIDO", "ip"),
        new NameAlias("ITEMPEDIDOPROMOCAO", "ipp"),
        new NameAlias("PROMOCAOPRODUTODETALHE", "ppd"),
        new NameAlias("PRODUTODETALHE", "pd"),
        new NameAlias("PRODUTOS", "prod"),
      ],
    };
  }
}
