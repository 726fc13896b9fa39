/*
 * Reads single values through DHQuery and DHMap. Each method builds an ISqlCmd, maps the rows, and
 * keeps the first mapped value. It returns null when the base select returns null or yields no
 * rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	public class DHCmdRepository : CmdRepositoryModel, IDHCmdRepository
	{
		public DHCmdRepository(IDbConnection connection) : base(connection) { }

		/// <summary>
		/// The query takes no arguments. When several rows come back, only the first in the order
		/// the query yields them is kept.
		/// </summary>
		public ProviderIdInfo SelecionarPrimeiraIntegracao()
		{
			ISqlCmd sqlCmd = DHQuery.CreateSelecaoDeliveryCustom();
			
			IEnumerable<ProviderIdInfo> list = ExecutarSelectInterno(sqlCmd, DHMap.MapToProviderIdInfo);

			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}

		/// <summary>
		/// Both providerId and paramName go into the query. A name with no matching row gives null
		/// rather than an exception, because FirstOrDefault on an empty string sequence yields
		/// null.
		/// </summary>
		public string SelecionarParametroConfig(short providerId, string paramName)
		{
			ISqlCmd sqlCmd = DHQuery.CreateSelecaoParametroConfig(providerId, paramName);

			IEnumerable<string> list = ExecutarSelectInterno(sqlCmd, DHMap.MapToString);

			if (list == null)
			{
				return null;
			}

			return list.FirstOrDefault();
		}
	}
}
