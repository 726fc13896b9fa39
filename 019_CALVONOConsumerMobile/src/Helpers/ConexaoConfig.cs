namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Dados de conexão lidos do fbconfig.json ou informados na tela de configuração: servidor,
  /// banco, instância e uso de pool (os campos de ConfigOptions).
  /// </summary>
  public class ConexaoConfig : global::Consumer.App.ConfigOptions
  {
  }
}
