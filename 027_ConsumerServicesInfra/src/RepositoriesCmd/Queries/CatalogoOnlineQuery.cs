/*
 * Builds Firebird update commands that each clear ULTIMOENVIOEM across one whole table, with every
 * public factory passing a fixed table name to a shared private builder. The commands are only
 * built here; running them is up to the caller.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command;

public static class CatalogoOnlineQuery
{
  /// <summary>
  /// The table name is spliced into the text because identifiers cannot be bound as parameters, so
  /// the command has no parameters; each caller here passes a literal.
  /// </summary>
  private static SqlExecData<FbParameter> CriarReinicioEnvio(string tabela)
  {
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append($"update {tabela} set ");
    sqlText.Append("  ULTIMOENVIOEM = null ");
    sqlText.Append("where ");
    // The filter skips rows that are already null: with 5 rows, 2 of them holding a date, 2 rows
    // are updated and all 5 end null.
    sqlText.Append("  ULTIMOENVIOEM is not null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Categoria clears the ETIQUETAS table.
  /// </summary>
  public static SqlExecData<FbParameter> CriarReinicioEnvioCategoria()
  {
    return CriarReinicioEnvio("ETIQUETAS");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioComboItem()
  {
    return CriarReinicioEnvio("COMBOITEM");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioComboItemOpcao()
  {
    return CriarReinicioEnvio("COMBOITEMOPCAO");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioProduto()
  {
    return CriarReinicioEnvio("PRODUTOS");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioProdutoDetalhe()
  {
    return CriarReinicioEnvio("PRODUTODETALHE");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioProdutoDetalheComplemento()
  {
    return CriarReinicioEnvio("PRODUTODETALHECOMPLEMENTO");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioProdutoPersonalizado()
  {
    return CriarReinicioEnvio("PRODUTOPERSONALIZADO");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioProdutoTamanho()
  {
    return CriarReinicioEnvio("PRODUTOTAMANHO");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioWizard()
  {
    return CriarReinicioEnvio("WIZARD");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioWizardOpcao()
  {
    return CriarReinicioEnvio("WIZARDOPCOES");
  }

  public static SqlExecData<FbParameter> CriarReinicioEnvioWizardPergunta()
  {
    return CriarReinicioEnvio("WIZARDPERGUNTAS");
  }
}
