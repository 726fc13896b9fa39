/*
 * Reports database server facts (current date and time, version, server mode and a list of SQL
 * statements) as response objects built from the command unit's DbCmd repository. Options must be
 * set before any call. A null Options or CmdUnit, or a failing query, throws inside the try and
 * comes back as a response carrying the exception instead of propagating.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.Utils.Extensions.Logging;
using System;

namespace Consumer.Services.Infra
{
    public class DbService : IServiceUnit, IDbService
    {
        /// <summary>
        /// Optional: the ?. on each use means a null Logger only skips logging.
        /// </summary>
        public ILogger Logger { get; set; }
        public ServiceAbstractions.Services.IUnitOptions Options { get; set; }


        public SingleResponse<DateTime> ObterDataHoraServidor()
        {
            try
            {
                var date = Options.CmdUnit.DbCmd.ObterDataHora();
                return new SingleResponse<DateTime>(date);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, null);
                return new SingleResponse<DateTime>(ex);
            }
        }

        public SingleResponse<Version> ObterVersaoServidor()
        {
            try
            {
                Version ver;

                // Version.TryParse needs at least major.minor: "3.0.10" gives 3.0.10, while "3" or
                // a null string fails. That failure becomes an InvalidCastException, which the
                // catch below logs and returns.
                if (!Version.TryParse(Options.CmdUnit.DbCmd.ObterVersaoServidor(), out ver))
                    throw new InvalidCastException("Não foi possível determinar a versão do Gerenciador de Banco de Dados");

                return new SingleResponse<Version>(ver);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, null);
                return new SingleResponse<Version>(ex);
            }
        }

        public ListResponse<SqlStatement> ObterComandos()
        {
            try
            {
                return new ListResponse<SqlStatement>(Options.CmdUnit.DbCmd.GetStatements());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex, null);
                return new ListResponse<SqlStatement>(ex);
            }
        }

        public SingleResponse<string> ObterServerMode()
        {
            try
            {
                var mode = Options.CmdUnit.DbCmd.ObterServerMode();
                return new SingleResponse<string>(mode);
            }
            catch (Exception ex)
            {
                // This catch builds the error response without writing to Logger.
                return new SingleResponse<string>(ex);
            }
        }
    }
}
