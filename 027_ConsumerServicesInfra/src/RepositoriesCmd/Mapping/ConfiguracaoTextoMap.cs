/*
 * Returns Valor as text, and a DBNull value yields an empty string.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
  using System.Data;

  public static class ConfiguracaoTextoMap
  {
    public static string MapValor(IDataReader reader)
    {
      return reader["Valor"].ToString();
    }
  }
}
