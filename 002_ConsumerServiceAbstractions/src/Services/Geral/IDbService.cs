/*
 * Exposes server-side values (clock, version and a mode string) plus a list of SqlStatement
 * commands, each wrapped in a response object.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd;

using Consumer.CommonObjects.Responses;

using System;

namespace Consumer.ServiceAbstractions.Services.Geral
{
	public interface IDbService
	{
		SingleResponse<DateTime> ObterDataHoraServidor();

		SingleResponse<Version> ObterVersaoServidor();

		ListResponse<SqlStatement> ObterComandos();
	
		SingleResponse<string> ObterServerMode();
	}

}
