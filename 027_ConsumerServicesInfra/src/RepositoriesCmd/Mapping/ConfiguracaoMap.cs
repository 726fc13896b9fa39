/*
 * Returns the Valor column of the current row as a string, or null when the database value is
 * DBNull.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
  using System.Data;

  public static class ConfiguracaoMap
  {
    public static string MapValor(IDataReader reader)
    {
      string valor = null;
      if (reader["Valor"] != System.DBNull.Value)
      {
        valor = reader["Valor"].ToString();
      }

      return valor;
    }
  }
}
