/*
 * Reads the Codigo column of the current row as a nullable int through Helper.
 */
namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
	using System.Data;
	using CALVONO.Common;

	public class FilaSincronizacaoMap
	{
		public static int? MapToCodigo(IDataReader reader)
		{
			return Helper.ToInt32OrNull(reader["Codigo"]);
		}
	}
}
