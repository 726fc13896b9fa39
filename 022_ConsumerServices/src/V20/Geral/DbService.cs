/*
 * Reports facts about the database server (its current date and time, its version, its list of
 * statements and its server mode) by calling DbCmd on the command unit and wrapping each result in
 * a SingleResponse or ListResponse. All four methods catch any exception and return it inside the
 * response instead of throwing, so callers inspect the response rather than catching.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.Services.V20.Geral.Mappers;
using Consumer.Utils.Extensions.Logging;
using System;

namespace Consumer.Services.V20.Geral
{
    public class DbService : ServiceUnit, IDbService
    {
        public SingleResponse<DateTime> ObterDataHoraServidor()
        {
            try
            {
                var dataServidor = Options.CmdUnit.DbCmd.ObterDataHora();

                return new SingleResponse<DateTime>(dataServidor);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<DateTime>(ex);
            }
        }

        public SingleResponse<Version> ObterVersaoServidor()
        {
            try
            {
                var versao = Options.CmdUnit.DbCmd.ObterVersaoServidor();

                // Version.TryParse needs two to four numeric parts. For example, "12.0.2000"
                // parses to major 12, minor 0, build 2000, while "12" or text with letters fails.
                // The failure is thrown here so the catch below turns it into an error response
                // like any other failure.
                if (!Version.TryParse(versao, out var version))
                {
                    throw new InvalidCastException("Não foi possível determinar a versão do Gerenciador de Banco de Dados");
                }

                return new SingleResponse<Version>(version);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new SingleResponse<Version>(ex);
            }
        }

        /// <summary>
        /// The statement list comes straight from DbCmd.GetStatements and is wrapped unchanged.
        /// </summary>
        public ListResponse<SqlStatement> ObterComandos()
        {
            try
            {
                var comandos = Options.CmdUnit.DbCmd.GetStatements();

                return new ListResponse<SqlStatement>(comandos);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                return new ListResponse<SqlStatement>(ex);
            }
        }

        public SingleResponse<string> ObterServerMode()
        {
            try
            {
                var serverMode = Options.CmdUnit.DbCmd.ObterServerMode();

                return new SingleResponse<string>(serverMode);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one does not write the exception to the logger,
                // so the error is seen only through the returned response.
                return new SingleResponse<string>(ex);
            }
        }
    }
}
