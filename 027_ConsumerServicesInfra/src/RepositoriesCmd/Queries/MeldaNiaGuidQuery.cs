namespace Consumer.Services.Infra.RepositoriesCmd.Queries;

using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data;
using CALVONO.Common.Data.Command;

/// <summary>
/// Query para manipulação da informação do GUID do item do FenvilinMenu
/// </summary>
public static class MeldaNiaGuidQuery
{
  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids do item da combo
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidComboItem()
  {
    // There is no where clause, so every row gets a new lowercase UUID and loses its upload mark.
    // This forces the whole table to be uploaded again.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update COMBOITEM set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens das opções da combo
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidComboItemOpcao()
  {
    // This replaces every option's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update COMBOITEMOPCAO set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens das etiquetas de produtos
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidEtiqueta()
  {
    // This replaces every label's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update ETIQUETAS set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos produtos
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidProdutos()
  {
    // This replaces every product's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update PRODUTOS set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens das variações dos produtos
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidProdutoDetalhe()
  {
    // This replaces every variation's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update PRODUTODETALHE set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens das compĺementos das variações dos produtos
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidProdutoDetalheComplemento()
  {
    // This replaces every complement's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update PRODUTODETALHECOMPLEMENTO set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens dos personalizados dos produtos
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidProdutoPersonalizado()
  {
    // This replaces every customised item's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update PRODUTOPERSONALIZADO set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens dos tamanhos dos produtos
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidProdutoTamanho()
  {
    // This replaces every size's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update PRODUTOTAMANHO set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens da promoção
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidPromocao()
  {
    // This replaces every promotion's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update PROMOCAO set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens da taxa de entrega
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidTaxaEntrega()
  {
    // Unlike the other tables, this update sets only the GUID and leaves any upload mark in place.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update TAXAENTREGA set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())); ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens dos wizards
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidWizard()
  {
    // This replaces every wizard's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update WIZARD set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens das opções dos wizards
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidWizardOpcao()
  {
    // This replaces every wizard option's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update WIZARDOPCOES set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }

  /// <summary>
  /// Criar a consulta exec data para efetuar a atualização dos dados dos guids dos itens das perguntas dos wizards
  /// </summary>
  /// <returns>Objeto usado para execução no banco</returns>
  public static SqlExecData<FbParameter> CriarAtualizacaoGuidWizardPergunta()
  {
    // This replaces every wizard question's GUID and clears its upload mark.
    var sqlText = new System.Text.StringBuilder();
    sqlText.Append("update WIZARDPERGUNTAS set ");
    sqlText.Append("  CODIGOGUID = lower(uuid_to_char(gen_uuid())), ");
    sqlText.Append("  ULTIMOENVIOEM = null; ");

    return new SqlExecData<FbParameter>(sqlText.ToString());
  }
}
