namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System.Text;
using Consumer.Abstractions.Data.Sql;
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.PedidosOnline;
using CALVONO.Common.Data.Command.Sql;

/// <summary>
/// Query para manipulação de dados do DH no Emporium
/// </summary>
public static class DHQuery
{
  /// <summary>
  /// Criar a seleção para buscar o provider de delivery custom
  /// </summary>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  public static ISqlCmd CreateSelecaoDeliveryCustom()
  {
    var sqlText = new StringBuilder();
    // Only the enabled provider with the lowest ID at or above the first custom provider code is
    // returned.
    sqlText.Append("select first 1 ");
    sqlText.Append("  ID, NAME ");
    sqlText.Append("from DELIVERYHUBPROVIDER ");
    sqlText.Append("where ");
    sqlText.Append("  ID >= @Id and ");
    sqlText.Append("  ENABLED = @Enabled ");
    sqlText.Append("order by ");
    sqlText.Append("  ID; ");

    var result = new SqlCmd(sqlText.ToString());
    var param = new SqlCmdParam("@Id", ConstantesPedidoOnline.CodigoInicialProviderDeliveryCustom);
    result.Parameters.Add(param);

    param = new SqlCmdParam("@Enabled", OpcoesSNNumero.Sim);
    result.Parameters.Add(param);

    return result;
  }

  /// <summary>
  /// Criar a seleção para buscar os parâmetros do config do DH
  /// </summary>
  /// <param name="providerId">Código do provider que esteja instalado no emporium</param>
  /// <param name="paramName">Nome do parâmetro de configuração</param>
  /// <returns>Objeto SqlCmd com a configuração para execução</returns>
  public static ISqlCmd CreateSelecaoParametroConfig(short providerId, string paramName)
  {
    var sqlText = new StringBuilder();
    sqlText.Append("select ");
    sqlText.Append("  VALOR ");
    sqlText.Append("from DELIVERYHUBCONFIG ");
    sqlText.Append("where ");
    sqlText.Append("  PROVIDERID = @ProviderId and ");
    sqlText.Append("  PARAMETRO = @Parametro and ");
    // Parameters stored with a null value give no row, so the caller sees them the same as missing
    // ones.
    sqlText.Append("  not VALOR is null ");

    var result = new SqlCmd(sqlText.ToString());
    var param = new SqlCmdParam("@ProviderId", providerId);
    result.Parameters.Add(param);

    param = new SqlCmdParam("@Parametro", paramName);
    result.Parameters.Add(param);

    return result;
  }
}
