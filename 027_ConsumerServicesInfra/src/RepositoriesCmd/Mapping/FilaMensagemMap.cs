/*
 * Builds one ResumoFila summary from the current reader row. The queue name is read as text, and
 * the counts and first and last insertion times go through the Helper conversions.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
  using System.Data;
  using Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd;
  using CALVONO.Common;

  public class FilaMensagemMap
  {
    public static ResumoFila MapToResumoFila(IDataReader reader)
    {
      return new ResumoFila
      {
        Fila = reader["Nome"].ToString(),
        Quantidade = Helper.ToInt32(reader["Quantidade"]),
        QtdRetiradaExcedente = Helper.ToInt32(reader["QtdRetiradaExcedente"]),
        QtdExpirada = Helper.ToInt32(reader["QtdExpirada"]),
        PrimeiraInsercao = Helper.ToDateTime(reader["PrimeiraInsercao"]),
        UltimaInsercao = Helper.ToDateTime(reader["UltimaInsercao"]),
      };
    }
  }
}
