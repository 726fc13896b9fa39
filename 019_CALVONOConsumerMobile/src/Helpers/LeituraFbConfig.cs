namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Resultado de uma leitura do fbconfig.json: a configuração só vem no Sucesso; a mensagem
  /// diz por que um arquivo foi recusado.
  /// </summary>
  public class LeituraFbConfig
  {
    public LeituraFbConfig(ResultadoLeituraFbConfig resultado, ConexaoConfig configuracao, string mensagem)
    {
      Resultado = resultado;
      Configuracao = configuracao;
      Mensagem = mensagem;
    }

    public ResultadoLeituraFbConfig Resultado { get; }

    public ConexaoConfig Configuracao { get; }

    public string Mensagem { get; }
  }
}
