using System;

namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Não há conexão com o banco configurada: o fbconfig.json está ausente ou inválido.
  /// </summary>
  public class ConexaoNaoConfiguradaException : Exception
  {
    public ConexaoNaoConfiguradaException(string message) : base(message)
    {
    }
  }
}
