namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System;
using System.Text;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command.Sql;

/// <summary>
/// Query para a manipulação do Crm dentro do Emporium
/// </summary>
public static class CrmQuery
{
  /// <summary>
  /// Criar o filtro de seleção para o resumo da campanha
  /// </summary>
  /// <param name="codCampanha">Código da campanha no banco do Emporium</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  public static Consumer.Abstractions.Data.Sql.ISqlCmd CreateSelecaoResumoCampanha(int codCampanha)
  {
    // The summary has one row per campaign, and no row at all when the campaign has no live
    // clients. QtdTotal equals QtdEnviado plus QtdEnviar, so 10 clients with 4 sent give 10, 4 and
    // 6.
    var sqlText = new StringBuilder();
    sqlText.AppendLine("select ");
    sqlText.AppendLine("  CODIGOCRMCAMPANHA, ");
    sqlText.AppendLine("  count(1) as QtdTotal, ");
    // count(column) skips nulls, so only clients with a send timestamp are counted here.
    sqlText.AppendLine("  count(ENVIADOEM) as QtdEnviado, ");
    sqlText.AppendLine("  sum(iif(ENVIADOEM is null, 1, 0)) as QtdEnviar ");
    sqlText.AppendLine("from CRMCAMPANHACLIENTE ");
    sqlText.AppendLine("where ");
    sqlText.AppendLine("  CODIGOCRMCAMPANHA = @CodigoCampanha and ");
    // Clients with an exclusion timestamp are left out of every count.
    sqlText.AppendLine("  EXCLUIDOEM is null ");
    sqlText.AppendLine("group by ");
    sqlText.AppendLine("  CODIGOCRMCAMPANHA; ");

    var result = new SqlCmd(sqlText.ToString());
    result.Parameters.Add(new SqlCmdParam("@CodigoCampanha", codCampanha));

    return result;
  }

  /// <summary>
  /// Criar o filtro de seleção para informações globais de envio da campanha
  /// </summary>
  /// <param name="inicioEm">Data e hora inicial do envio</param>
  /// <param name="terminoEm">Data e hora final do envio</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  public static Consumer.Abstractions.Data.Sql.ISqlCmd CreateSelecaoInfoCampanhaEnvio(
    DateTime inicioEm,
    DateTime terminoEm)
  {
    var sqlText = new StringBuilder();
    sqlText.AppendLine("select ");
    // Distinct counts keep a campaign, segment or client sent many times in the range from being
    // counted more than once.
    sqlText.AppendLine("  count(distinct camp.CODIGO) as QtdCampanha, ");
    sqlText.AppendLine("  count(distinct camp.CODIGOCRMSEGMENTO) as QtdSegmento, ");
    sqlText.AppendLine("  count(distinct env.CODIGOCLIENTE) as QtdCliente ");
    sqlText.AppendLine("from CRMCAMPANHAENVIO env ");
    sqlText.AppendLine("inner join CRMCAMPANHA camp on camp.CODIGO = env.CODIGOCRMCAMPANHA ");
    sqlText.AppendLine("where ");
    // Both bounds are inclusive, so a send stamped exactly at terminoEm is counted.
    sqlText.AppendLine("  env.ENVIADOEM >= @InicioEm and ");
    sqlText.AppendLine("  env.ENVIADOEM <= @TerminoEm ");

    var result = new SqlCmd(sqlText.ToString());
    result.Parameters.Add(new SqlCmdParam("@InicioEm", inicioEm));
    result.Parameters.Add(new SqlCmdParam("@TerminoEm", terminoEm));

    return result;
  }

  /// <summary>
  /// Criar o filtro de seleção para informações globais de pedido a partir da data de envio da campanha
  /// </summary>
  /// <param name="inicioEm">Data e hora inicial do envio</param>
  /// <param name="terminoEm">Data e hora final do envio</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  public static Consumer.Abstractions.Data.Sql.ISqlCmd CreateSelecaoInfoCampanhaPedido(
    DateTime inicioEm,
    DateTime terminoEm)
  {
    var sqlText = new StringBuilder();
    // Send times come from both the send log and the campaign client table, because a client may
    // appear in either one.
    sqlText.AppendLine("with EnvioData as ");
    sqlText.AppendLine("( ");
    sqlText.AppendLine("  select ");
    sqlText.AppendLine("    CODIGOCLIENTE,  ");
    sqlText.AppendLine("    min(ENVIADOEM) as ENVIADOEM ");
    sqlText.AppendLine("  from CRMCAMPANHAENVIO ");
    sqlText.AppendLine("  where ");
    sqlText.AppendLine("    ENVIADOEM >= @InicioEm and ");
    sqlText.AppendLine("    ENVIADOEM <= @TerminoEm ");
    sqlText.AppendLine("  group by ");
    sqlText.AppendLine("    CODIGOCLIENTE  ");
    // The union removes identical rows, and ClienteEnvio then keeps each client's earliest send
    // across both sources.
    sqlText.AppendLine("  union ");
    sqlText.AppendLine("  select ");
    sqlText.AppendLine("    CODIGOCLIENTE,  ");
    sqlText.AppendLine("    min(ENVIADOEM) as ENVIADOEM ");
    sqlText.AppendLine("  from CRMCAMPANHACLIENTE ");
    sqlText.AppendLine("  where ");
    sqlText.AppendLine("    ENVIADOEM >= @InicioEm and ");
    sqlText.AppendLine("    ENVIADOEM <= @TerminoEm ");
    sqlText.AppendLine("  group by ");
    sqlText.AppendLine("    CODIGOCLIENTE  ");
    sqlText.AppendLine("), ");
    sqlText.AppendLine("ClienteEnvio as ");
    sqlText.AppendLine("( ");
    sqlText.AppendLine("  select ");
    sqlText.AppendLine("    CODIGOCLIENTE, ");
    sqlText.AppendLine("    min(ENVIADOEM) as ENVIADOEM ");
    sqlText.AppendLine("  from EnvioData ");
    sqlText.AppendLine("  group by ");
    sqlText.AppendLine("    CODIGOCLIENTE ");
    sqlText.AppendLine(") ");
    sqlText.AppendLine("select ");
    sqlText.AppendLine("  count(distinct env.CODIGOCLIENTE) as QtdCliente, ");
    sqlText.AppendLine("  count(ped.CODIGO) as QtdPedido, ");
    sqlText.AppendLine("  coalesce(sum(ped.VALORTOTAL), 0) as SomaValor ");
    sqlText.AppendLine("from ClienteEnvio env ");
    sqlText.AppendLine("inner join CONTATOS cli on cli.CODIGO = env.CODIGOCLIENTE ");
    // The left join keeps clients with no order, so they still count in QtdCliente.
    sqlText.AppendLine("left join PEDIDOS ped on ped.CODIGOCONTATOCLIENTE = cli.CODIGO ");
    sqlText.AppendLine("where ");
    // The "and" terms bind tighter than "or". A row passes when the order is live and opened
    // within @Dias days after the first send, or when the client has no order at all. A client
    // whose orders all fall outside the window drops out of QtdCliente.
    sqlText.AppendLine("  ( ");
    sqlText.AppendLine("    ped.DATAABERTURA >= env.ENVIADOEM and ");
    sqlText.AppendLine("    ped.DATAABERTURA <= dateadd (@Dias day to env.ENVIADOEM) and ");
    sqlText.AppendLine("    ped.DATADELETE is null or ");
    sqlText.AppendLine("    ped.CODIGO is null ");
    sqlText.AppendLine("  ); ");

    var result = new SqlCmd(sqlText.ToString());
    result.Parameters.Add(new SqlCmdParam("@InicioEm", inicioEm));
    result.Parameters.Add(new SqlCmdParam("@TerminoEm", terminoEm));
    // The order window is fixed at 7 days, so a first send at 10:00 on day 1 counts orders opened
    // up to 10:00 on day 8.
    result.Parameters.Add(new SqlCmdParam("@Dias", 7));

    return result;
  }

  /// <summary>
  /// Efetua a consulta das informações das campanhas por data
  /// </summary>
  /// <param name="inicioEm">Início da pesquisa pela data de envio da campanha</param>
  /// <param name="diasValidade">Quantidade de dias para validação dos pedidos apartir do término da campanha</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  internal static Consumer.Abstractions.Data.Sql.ISqlCmd CreateSelecaoInfoCampanhaData(
    DateTime inicioEm,
    byte diasValidade)
  {
    // Campaigns starting at or after inicioEm are included. A campaign's end is its end date plus
    // diasValidade, or, if it has none, its exclusion date plus diasValidade, or otherwise now.
    // Orders from contacted clients are counted from the earliest start to the latest computed
    // end, per opening day. The full join keeps days that have sends but no orders, and days that
    // have orders but no sends.
    var result = new SqlCmd(@"
with CampanhaInfo as
(
  select
    CODIGO, INICIOEM, 
    case 
      when TERMINOEM is not null then dateadd (@DiasValidade day to TERMINOEM)
      when EXCLUIDOEM is not null then dateadd (@DiasValidade day to EXCLUIDOEM)
      else current_timestamp
    end as TERMINOEM
  from CRMCAMPANHA
  where
    INICIOEM >= @InicioEm
),
ClienteEnviado as
(
  select distinct
    CODIGOCLIENTE
  from CRMCAMPANHAENVIO env
  inner join CampanhaInfo info on info.CODIGO = env.CODIGOCRMCAMPANHA
  union
  select distinct
    CODIGOCLIENTE
  from CRMCAMPANHACLIENTE cli
  inner join CampanhaInfo info on info.CODIGO = cli.CODIGOCRMCAMPANHA
  where
    ENVIADOEM is not null
),
InfoEnvio as  
(  
  select
    DATAENVIO,
    count(distinct CODIGOCLIENTE) as QtdCliente,
    sum(QTDENVIO) as QtdEnvio
  from
  (
    select
      CODIGOCLIENTE,
      cast(ENVIADOEM as date) as DATAENVIO,
      count(1) as QTDENVIO
    from CRMCAMPANHAENVIO env
    inner join CampanhaInfo info on info.CODIGO = env.CODIGOCRMCAMPANHA
    group by  
      CODIGOCLIENTE,
      cast(ENVIADOEM as date)
    union all  
    select
      CODIGOCLIENTE,
      cast(ENVIADOEM as date) as DATAENVIO,
      count(1) as QTDENVIO
    from CRMCAMPANHACLIENTE cli
    inner join CampanhaInfo info on info.CODIGO = cli.CODIGOCRMCAMPANHA
    where
      ENVIADOEM is not null
    group by  
      CODIGOCLIENTE,
      cast(ENVIADOEM as date)
  ) clitmp
  group by
    DATAENVIO
),
PedidoPeriodo as 
( 
  select 
    cast(DATAABERTURA as date) as DATAABERTURA, 
    count(1) as QTDPEDIDO, 
    sum(coalesce(VALORTOTAL, 0)) as SOMATOTAL 
  from PEDIDOS ped
  inner join ClienteEnviado cli on cli.CODIGOCLIENTE = ped.CODIGOCONTATOCLIENTE
  where 
    ped.DATAABERTURA >= (select min(INICIOEM) from CampanhaInfo) and
    ped.DATAABERTURA <= (select max(TERMINOEM) from CampanhaInfo) and
    DATADELETE is null
  group by 
    cast(DATAABERTURA as date) 
) 
select  
  coalesce(env.DATAENVIO, pp.DATAABERTURA) as DataEnvio, 
  coalesce(sum(env.QTDCLIENTE), 0) as QtdCliente,
  coalesce(sum(env.QTDENVIO), 0) as QtdEnvio, 
  coalesce(sum(pp.QTDPEDIDO), 0) as QtdPedido, 
  coalesce(sum(pp.SOMATOTAL), 0) as SomaValor 
from InfoEnvio env  
full join PedidoPeriodo pp on pp.DATAABERTURA = env.DATAENVIO 
group by  
  coalesce(env.DATAENVIO, pp.DATAABERTURA) 
order by 
  DataEnvio; ");

    result.Parameters.Add(new SqlCmdParam("@InicioEm", inicioEm));
    // diasValidade is a byte, so the extra window is at most 255 days.
    result.Parameters.Add(new SqlCmdParam("@DiasValidade", diasValidade));

    return result;
  }

  /// <summary>
  /// Efetua a consulta das campanhas dos clientes
  /// </summary>
  /// <param name="codCliente">Código do cliente que se deseja buscar as campanhas</param>
  /// <param name="statusCampanha">Status das campanhas que serão usadas no filtro</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  internal static Consumer.Abstractions.Data.Sql.ISqlCmd CreateSelecaoCampanhaCliente(
    int codCliente,
    short[] statusCampanha)
  {
    // The status IN filter and its parameters are built together, and every parameter it returns
    // must be added to the command below.
    var filterStatus = ListQueryFilterParameter.GenerateInFilterParameter<short>(
      "ca",
      "CODIGOCRMSTATUSCAMPANHA",
      statusCampanha);

    var sqlText = new StringBuilder();
    sqlText.AppendLine("select  ");
    sqlText.AppendLine("  ca.CODIGO, ca.NOME ");
    sqlText.AppendLine("from CRMCAMPANHACLIENTE cli ");
    sqlText.AppendLine("inner join CRMCAMPANHA ca on ca.CODIGO = cli.CODIGOCRMCAMPANHA ");
    sqlText.AppendLine("where  ");
    sqlText.AppendLine("  cli.CODIGOCLIENTE = @CodigoCliente and ");
    sqlText.AppendLine("  cli.EXCLUIDOEM is null and ");
    // The filter text goes straight into the SQL, so its parameter names must match the ones added
    // in the loop.
    sqlText.AppendLine("  " + filterStatus.Sql + " ");
    sqlText.AppendLine("order by ");
    sqlText.AppendLine("  ca.NOME; ");

    Abstractions.Data.Sql.ISqlCmd result = new SqlCmd(sqlText.ToString());
    result.Parameters.Add(new SqlCmdParam("@CodigoCliente", codCliente));

    foreach (var item in filterStatus.Parameters)
    {
      result.Parameters.Add(new SqlCmdParam(item.Key, item.Value));
    }

    return result;
  }
}
