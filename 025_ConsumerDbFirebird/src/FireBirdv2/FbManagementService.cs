/*
 * Runs Firebird administration through the gbak and gfix command-line tools: backup, restore, full
 * validation and forced shutdown. A caller sets ConnectionString, PathTools and CommandExecutor,
 * then calls Inicializar, which checks them, locates both executables and parses the connection
 * string. Every public operation refuses to run until that parse has happened. Each operation
 * builds an argument string with SYSDBA and the connection-string password and hands it to
 * ExecutarComando. Backup and restore retry once without the service manager, and shutdown retries
 * once with a different flag. Exceptions are turned into IExecutionResponse values, and progress
 * goes out through ReportInfo, ReportAlert and ReportError.
 */
using Consumer.Abstractions.Commands;
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Work;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Consumer.CommonObjects.Logging;
using Consumer.Common;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Db.Firebird.FireBirdv2
{
    /// <summary>
    /// Provê acesso a diversos métodos administrativos de Backup e Restore Firebird
    /// </summary>
    public class FbManagementService : IProgressReporter
    {
        /// <summary>
        /// Set only by Inicializar, after all of its checks pass. While it is null the operations
        /// throw the not-initialized rule error, and its Password feeds every argument string.
        /// </summary>
        private FbConnectionStringBuilder conbuilder;
        public ILogger Logger { get; set; }
        public string ConnectionString { get; set; }
        public string PathTools { get; set; }
        public Action<ProgressData> ReportProgress { get; set; }
        public ICommandExecutor CommandExecutor { get; set; }

        #region Propriedades calculadas
        /// <summary>
        /// Full paths to gbak.exe and gfix.exe under PathTools, filled by Inicializar.
        /// </summary>
        public string CaminhoGBak { get; private set; }
        public string CaminhoGFix { get; private set; }
        #endregion

        public FbManagementService()
        {
        }

        /// <summary>
        /// Does not validate anything; CommandExecutor still has to be set and Inicializar still
        /// has to be called.
        /// </summary>
        public FbManagementService(string connectionString, string pathTools)
        {
            ConnectionString = connectionString;
            PathTools = pathTools;
        }

        /// <summary>
        /// Inicializa serviço e carrega seus atributos
        /// </summary>
        public void Inicializar()
        {
            // The checks run in this order and stop at the first failure, and a call that throws
            // does not assign conbuilder.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new RuleValidationException("É necessário informar a string de conexão.");
            }

            if (string.IsNullOrEmpty(PathTools))
            {
                throw new RuleValidationException("É necessário informar a pasta dos utilitários.");
            }

            if (CommandExecutor == null)
            {
                throw new RuleValidationException("É necessário informar o executor de comandos.");
            }

            // The tool paths are stored before the existence checks, so after a failed check they
            // still hold the new, unverified paths.
            CaminhoGBak = Path.Combine(PathTools, "gbak.exe");
            CaminhoGFix = Path.Combine(PathTools, "gfix.exe");

            if (!File.Exists(CaminhoGBak))
            {
                throw new RuleValidationException("Gbak não encontrado.");
            }

            if (!File.Exists(CaminhoGFix))
            {
                throw new RuleValidationException("Gfix não encontrado.");
            }

            conbuilder = new FbConnectionStringBuilder(ConnectionString);
        }

        /// <summary>
        /// Replaces every occurrence of the connection-string password with ****; for example, with
        /// password abc, "-password abc" becomes "-password ****". The text is returned unchanged
        /// when it or the password is null or empty, which includes calls made before Inicializar.
        /// </summary>
        private string OcultarSenha(string texto)
        {
            var senha = conbuilder?.Password;

            if (string.IsNullOrEmpty(texto) || string.IsNullOrEmpty(senha))
            {
                return texto;
            }

            return texto.Replace(senha, "****");
        }

        /// <summary>
        /// Executa um comando utilizando operação e argumentos informados
        /// </summary>
        private IExecutionResponse ExecutarComando(string operacao, string aplicativo, string argumentos)
        {
            // The argument string contains the raw password, so only the masked form is logged.
            Logger?.WriteInfo(aplicativo + " " + OcultarSenha(argumentos));

            try
            {
                var result = CommandExecutor.ExecuteCommand(argumentos, aplicativo, null);

                // A process that has not exited is treated as a timeout and reported as a failure
                // without logging its output. A nonzero exit code logs the code, the output and
                // the error text.
                if (!result.HasExited)
                {
                    return new ExecutionResponse(false, "Tempo de execução do processo excedido");
                }
                else if (result.ExitCode != 0)
                {
                    Logger?.WriteError($"ExitCode: {result.ExitCode}");
                    Logger?.WriteError("Output: " + result.Output);
                    Logger?.WriteError("Error: " + result.Error);

                    return new ExecutionResponse(false, "Ocorreu um erro na execução do comando.");
                }
                
                return new ExecutionResponse();
            }
            catch (Win32Exception winEx)
            {
                Logger?.WriteException(winEx);
                return new ExecutionResponse(winEx);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Verifica se pode ser usado serviço.
        /// O serviço só pode ser utilizado caso o <b>caminho do banco de dados e o caminho do arquivo de backup tenham menos de 240 caracteres</b>.
        /// </summary>
        /// <param name="path1">Caminho localização banco de dados</param>
        /// <param name="path2">Caminho localização arquivo de backup</param>
        private bool CheckService(string path1, string path2)
        {
            int size1;
            int size2;
            
            // Each backslash counts as two characters, so "C:\db\a.fdb" (11 characters, 2
            // backslashes) measures 13. The service manager is used only when the two measures add
            // up to 240 or less. A null path throws here, and the calling operation's catch turns
            // that into a failed response.
            size1 = path1.Replace(@"\", "  ").Length;
            size2 = path2.Replace(@"\", "  ").Length;

            return ((size1 + size2) <= 240);
        }

        private string FormatDbPath(string dbPath)
        {
            StringBuilder builder = new StringBuilder();

            // For a non-default port, the path is prefixed with localhost and the
            // PortaFirebirdConsumer constant, not with conbuilder.Port itself. The path is always
            // wrapped in double quotes so that spaces survive the command line.
            if (conbuilder.Port != FbConstantes.PortaFirebirdDefault)
            {
                builder.Append($"localhost/{FbConstantes.PortaFirebirdConsumer}:");
            }

            builder.Append("\"" + dbPath + "\"");

            return builder.ToString();
        }

        private string CreateBackupArguments(string dbPath, string bkpPath, bool useService)
        {
            StringBuilder builder = new StringBuilder();

            // The user is fixed to SYSDBA whatever the connection string says, and the password is
            // inserted unquoted.
            builder.Append(" -user SYSDBA -password " + conbuilder.Password + " -backup ");
            if (useService)
            {
                // Adds the -service option pointing at localhost's service_mgr, using the same
                // port rule as FormatDbPath; the paths that follow carry no host prefix.
                builder.Append(" -service localhost");
                if (conbuilder.Port != FbConstantes.PortaFirebirdDefault)
                {
                    builder.Append($"/{FbConstantes.PortaFirebirdConsumer}");
                }
                builder.Append(":service_mgr ");
            }
            // For a backup, gbak takes the database first and the backup file second.
            builder.Append(" \"" + dbPath + "\" \"" + bkpPath + "\"");
            
            return builder.ToString();
        }

        private string CreateRestoreArguments(string bkpPath, string dbPath, bool overwrite, bool useService)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(" -user SYSDBA -password " + conbuilder.Password + " ");

            // overwrite chooses -recreate_database overwrite so an existing target may be
            // replaced; otherwise -create_database is passed.
            if (overwrite)
            {
                builder.Append(" -recreate_database overwrite ");
            }
            else
            {
                builder.Append(" -create_database ");
            }

            if (useService)
            {
                builder.Append(" -service localhost");
                if (conbuilder.Port != FbConstantes.PortaFirebirdDefault)
                {
                    builder.Append($"/{FbConstantes.PortaFirebirdConsumer}");
                }
                builder.Append(":service_mgr ");
            }

            // For a restore the order is reversed: the backup file comes first, then the database
            // to create.
            builder.Append(" \"" + bkpPath + "\" \"" + dbPath + "\" ");

            return builder.ToString();
        }

        public IExecutionResponse ExecuteBackup(string backupPath)
        {
            try
            {
                this.ReportInfo("Backup", "Iniciando a execução.");

                if (conbuilder == null)
                {
                    throw new RuleValidationException("A inicialização não foi executada");
                }

                // The length check uses the connection string's database as the source, so a long
                // path there can on its own make the first attempt run without the service
                // manager.
                bool useService = CheckService(conbuilder.Database, backupPath);
                Logger?.WriteInfo($"Uso do serviço: {useService}");

                var argumentos = CreateBackupArguments(conbuilder.Database, backupPath, useService);

                var response = this.ExecutarComando("Backup", CaminhoGBak, argumentos);

                // Only a failed service-manager attempt is retried, once, with the same paths but
                // no -service option; a failure without the service is final. The response of the
                // last attempt decides the result.
                if (!response.Success && useService)
                {
                    Logger?.WriteResponse(response);
                    Logger?.WriteAlert("Executando segunda tentativa de backup sem uso do serviço.");

                    this.ReportAlert("Backup","Operação de backup falhou com uso do serviço. Realizando nova tentativa sem uso do serviço.");

                    useService = false;
                    argumentos = CreateBackupArguments(conbuilder.Database, backupPath, useService);
                    response = this.ExecutarComando("Backup", CaminhoGBak, argumentos);
                }

                if (response.Success)
                {
                    return new ExecutionResponse(true, BackupUtilsRes.BackupGeradoSucesso);
                }
                
                this.ReportAlert("Backup", "Operação de backup falhou.");

                return new ExecutionResponse(false, BackupUtilsRes.ImpossivelCriarBackup);
            }
            catch (ResponseException rex)
            {
                // A ResponseException carries a prepared response, which is logged and returned
                // unchanged; any other exception becomes a failed response built from it.
                Logger?.WriteResponse(rex.Response);
                return rex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse ExecuteRestore(string backupPath, string dbPath, bool overwrite)
        {
            try
            {
                this.ReportInfo("Restore", "Iniciando a execução.");

                if (conbuilder == null)
                {
                    throw new RuleValidationException("A inicialização não foi executada");
                }

                // Here the caller's target database path is measured, not the connection string's
                // database.
                bool useService = CheckService(dbPath, backupPath);
                Logger?.WriteInfo($"Uso do serviço: {useService}");

                var argumentos = CreateRestoreArguments(backupPath, dbPath, overwrite, useService);
                
                var response = this.ExecutarComando("Restore", CaminhoGBak, argumentos);

                if (!response.Success && useService)
                {
                    Logger?.WriteResponse(response);
                    Logger?.WriteAlert("Executando segunda tentativa de restore sem uso do serviço.");

                    // Unlike backup, restore also reports the first attempt's message as an error
                    // before retrying.
                    this.ReportError("Restore", response.Message);
                    this.ReportAlert("Restore", "Operação de restore falhou com uso do serviço. Realizando nova tentativa sem uso do serviço.");

                    useService = false;
                    argumentos = CreateRestoreArguments(backupPath, dbPath, overwrite, useService);
                    response = this.ExecutarComando("Restore", CaminhoGBak, argumentos);
                }

                if (response.Success)
                {
                    return new ExecutionResponse(true, BackupUtilsRes.RestauracaoBancoDadosRealizadaComSucesso);
                }

                this.ReportAlert("Restore", "Operação de restore falhou.");

                return new ExecutionResponse(false, BackupUtilsRes.ImpossivelRestaurarBackup);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response;
            }
            catch (IOException ioex)
            {
                // IOException gets its own branch, which returns a plain failure with the
                // exception message; other exceptions go through ExecutionResponse(Exception).
                Logger?.WriteException(ioex);
                return new ExecutionResponse(false, ioex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Valida base de dados, no caso o parâmetro dbPath não seja informado será utilizada a base de dados 
        /// informada na connectionString
        /// </summary>
        /// <param name="dbPath">Caminho da base de dados</param>
        public IExecutionResponse ValidateDatabase(string dbPath = null)
        {
            try
            {
                this.ReportInfo("Validação", "Iniciando a execução.");

                if (conbuilder == null)
                {
                    throw new RuleValidationException("A inicialização não foi executada");
                }

                string targetDbPath;

                if (!string.IsNullOrEmpty(dbPath))
                {
                    // A supplied path goes through FormatDbPath and may gain a host and port
                    // prefix.
                    targetDbPath = FormatDbPath(dbPath);
                }
                else
                {
                    // Unlike a supplied path, the connection string's database is used without
                    // the host and port prefix, only quoted.
                    targetDbPath = "\"" + conbuilder.Database + "\"";
                }

                // -validate -full -no_update asks gfix for a full validation that reports problems
                // without repairing them. There is no retry, so one failed run fails the
                // operation.
                var argumentos = " -user SYSDBA -password " + conbuilder.Password + " -validate -full -no_update " + targetDbPath;

                var response = ExecutarComando("Validate", CaminhoGFix, argumentos);

                if (response.Success)
                {
                    return new ExecutionResponse(true, BackupUtilsRes.ValidacaoBancoDadosRealizadaComSucesso);
                }
                
                this.ReportAlert("Validação", "Operação de validação falhou.");

                return new ExecutionResponse(false, BackupUtilsRes.ImpossivelValidarBancoDados);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        public IExecutionResponse ShutdownDatabase(string dbPath, int timeoutSecconds)
        {
            try
            {
                this.ReportInfo("Shutdown", "Iniciando a execução.");

                if (conbuilder == null)
                {
                    throw new RuleValidationException("A inicialização não foi executada");
                }

                string pathDatabase;

                // Both branches go through FormatDbPath, so the connection string's database gets
                // the same host and port prefix as a supplied path, which ValidateDatabase does
                // not do.
                if (!string.IsNullOrEmpty(dbPath))
                {
                    pathDatabase = FormatDbPath(dbPath);
                }
                else
                {
                    pathDatabase = FormatDbPath(conbuilder.Database);
                }

                // timeoutSecconds goes to gfix as the number of seconds to wait before forcing the
                // shutdown.
                var argumentos = $" -user SYSDBA -password {conbuilder.Password} -shut full -force_shutdown {timeoutSecconds} {pathDatabase}";

                var response = this.ExecutarComando("Shutdown", CaminhoGFix, argumentos);

                // Any failure of the first form is retried once with -force in place of
                // -force_shutdown, and the second result is final.
                if (!response.Success)
                {
                    argumentos = $" -user SYSDBA -password {conbuilder.Password} -shut full -force {timeoutSecconds} {pathDatabase}";
                    response = this.ExecutarComando("Shutdown", CaminhoGFix, argumentos);
                }

                if (response.Success)
                {
                    return new ExecutionResponse(true, BackupUtilsRes.DesligamentoBancoDadosRealizadaComSucesso);
                }

                this.ReportAlert("Shutdown", "Operação de shutdown falhou.");

                return new ExecutionResponse(false, BackupUtilsRes.ImpossivelDesligarBancoDados);
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);
                return rex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
