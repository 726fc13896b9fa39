/*
 * Reads and writes two small XML configuration files through DataSet, and builds the Firebird
 * environment objects from them. The version file has one row: a one-letter build code, a Yes/No
 * firewall flag and the Firebird instance name. The client file holds the server path and server
 * name. AlterarArquivoVersao encodes the build type as a letter, and CriarFbInstanceInternal
 * decodes it, so both switches must stay in step. RetornarAmbiente reads the version file first,
 * because the build type decides where the server name and path come from. Public methods return
 * response objects on failure, while the private helpers throw RuleValidationException or
 * Exception.
 */
using Consumer.Common;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Data;
using System.IO;
using System.Net;

namespace Consumer.Db.Firebird.FireBirdv2
{
    public class FbConfigHelper
    {
        /// <summary>
        /// Writes the whole version file from a single row, storing the instance enum by its
        /// ToString() name so CriarFbInstanceInternal can read it back. Any exception, such as an
        /// IO failure at WriteXml, is returned as a failed ExecutionResponse instead of being
        /// thrown.
        /// </summary>
        private static IExecutionResponse AlterarArquivoVersaoInterno(string tipoBuild, string firewallVerificado,
            InstanciasFirebird tipoServidorFirebird = InstanciasFirebird.Default)
        {
            try
            {
                // The DataSet and table names become the XML element names. The reading side only
                // relies on Tables[0].Rows[0] and the column names, so the column names here must
                // match those reads.
                var dsFile = new DataSet("version");
                var table = new DataTable("version");
                table.Columns.Add("Instance", typeof(string));
                table.Columns.Add("Firewall", typeof(string));
                table.Columns.Add("InstanciaFirebird", typeof(string));
                // Values are positional and must follow the order in which the columns were added.
                table.Rows.Add(tipoBuild, firewallVerificado, tipoServidorFirebird.ToString());
                dsFile.Tables.Add(table);
                dsFile.WriteXml(PathHelper.ArquivoConfigServidor);

                return new ExecutionResponse(true,
                    $"Arquivo de versão atualizado com sucesso: {tipoServidorFirebird}.");
            }
            catch (Exception exc)
            {
                return new ExecutionResponse(exc);
            }
        }

        /// <summary>
        ///     Altera o arquivo de versão da aplicação
        /// </summary>
        public static IExecutionResponse AlterarArquivoVersao(TipoBuildEnum tipoBuild,
            bool firewallVerificado, InstanciasFirebird tipoServidorFirebird = InstanciasFirebird.Default)
        {
            // These codes must match the switch in CriarFbInstanceInternal. Any other enum value
            // leaves tipo null, and a file written that way is rejected as an unidentified build
            // type when read back.
            String tipo = null;
            switch (tipoBuild)
            {
                case TipoBuildEnum.Local:
                    tipo = "L";
                    break;
                case TipoBuildEnum.Server:
                    tipo = "S";
                    break;
                case TipoBuildEnum.Client:
                    tipo = "C";
                    break;
            }

            var firewallVerificadoStr = firewallVerificado ? "Yes" : "No";
            return AlterarArquivoVersaoInterno(tipo, firewallVerificadoStr, tipoServidorFirebird);
        }

        /// <summary>
        ///     Altera o arquivo fbconfig, utilizado por Cliente(s), cria se não existe.
        /// </summary>
        public static IExecutionResponse AlterarArquivoFbconfig(String host, String path)
        {
            try
            {
                var dsFile = new DataSet("fbconfig");
                var table = new DataTable("config");
                table.Columns.Add("PathServer", typeof(string));
                table.Columns.Add("NomeServer", typeof(string));
                table.Rows.Add(path, host);
                dsFile.Tables.Add(table);
                dsFile.WriteXml(PathHelper.ArquivoConfigCliente);

                return new ExecutionResponse(true, "Arquivo de configuração fbconfig atualizado com sucesso.");
            }
            catch (Exception exc)
            {
                return new ExecutionResponse(exc);
            }
        }

        /// <summary>
        /// Client builds read the server from the client file. Server and Local builds use this
        /// machine's DNS host name and the app data folder. Any other build type returns null,
        /// which CriarFbSettingsInternal turns into a RuleValidationException.
        /// </summary>
        private static ServerConfigInfo CriarServerConfigInfoInternal(TipoBuildEnum tipoBuild)
        {
            ServerConfigInfo model = null;

            if (tipoBuild == TipoBuildEnum.Client)
            {
                // A missing client file is reported as a validation error, not wrapped as a read
                // error.
                if (!File.Exists(PathHelper.ArquivoConfigCliente))
                {
                    throw new RuleValidationException("Arquivo inexistente: " + PathHelper.ArquivoConfigCliente + ".");
                }

                try
                {
                    var dsFile = new DataSet();
                    dsFile.ReadXml(PathHelper.ArquivoConfigCliente);

                    model = new ServerConfigInfo();
                    // Only the first row of the first table is read. An empty file or a missing
                    // column throws here and is rewrapped below.
                    model.PathServer = dsFile.Tables[0].Rows[0]["PathServer"].ToString();
                    model.ServerName = dsFile.Tables[0].Rows[0]["NomeServer"].ToString();
                }
                catch (Exception exc)
                {
                    // The original exception is kept as the inner exception, and its innermost
                    // message is put in the text.
                    throw new Exception(
                        $@"Erro ao ler as configurações para conexão com o banco de dados: {exc.GetInnerMostExceptionMessage()}.",
                        exc);
                }
            }
            else if (tipoBuild == TipoBuildEnum.Server || tipoBuild == TipoBuildEnum.Local)
            {
                model = new ServerConfigInfo();
                // For server and local builds the database is assumed to live on this machine.
                model.ServerName = Dns.GetHostName();
                // When no path was set, the database folder falls back to the local app data
                // folder.
                if (string.IsNullOrEmpty(model.PathServer))
                {
                    model.PathServer = PathHelper.AppDataFolder;
                }

                // An empty host name is a hard stop, because the host name becomes the
                // connection's data source.
                if (string.IsNullOrEmpty(model.ServerName))
                {
                    throw new RuleValidationException(
                        @"Não foi possível detectar o nome do computador. O Windows pode estar com arquivos corrompidos e/ou com serviços de WMI não funcionando. Tente reinicar o Windows." +
                        Environment.NewLine +
                        "Caso essa mensagem persista, pode ser necessário restaurar ou reinstalar o Windows para corrigir esse erro." +
                        Environment.NewLine +
                        "É recomendada a análise por um técnico de informática local." + Environment.NewLine +
                        "O sistema pode não funcionar como esperado enquanto esse erro estiver ocorrendo.");
                }
            }

            return model;
        }

        /// <summary>
        /// Throws RuleValidationException when the version file is missing or its Instance code is
        /// not L, S or C. The InstanciaFirebird column is optional. For example, a file with
        /// Instance "S" and no such column gives TipoBuild Server with InstanciaFirebird Default.
        /// </summary>
        private static FbInstance CriarFbInstanceInternal()
        {
            TipoBuildEnum? tipoBuild = null;
            var arquivoVersao = PathHelper.ArquivoConfigServidor;
            if (!File.Exists(arquivoVersao))
            {
                throw new RuleValidationException($@"Não foi possível localizar o arquivo de configuração ({arquivoVersao}).");
            }

            var dsFile = new DataSet();
            dsFile.ReadXml(arquivoVersao);
            // An empty table or a missing Instance column throws a non-validation exception here.
            // RetornarInstancia reports it through its generic branch.
            var tipoBuildStr = dsFile.Tables[0].Rows[0]["Instance"].ToString();

            switch (tipoBuildStr)
            {
                case "L":
                    tipoBuild = TipoBuildEnum.Local;
                    break;
                case "S":
                    tipoBuild = TipoBuildEnum.Server;
                    break;
                case "C":
                    tipoBuild = TipoBuildEnum.Client;
                    break;
            }

            if (!tipoBuild.HasValue)
            {
                throw new RuleValidationException("Tipo de Build não identificado.");
            }

            // The column check accepts version files written without the instance column.
            var tipoServidorFirebirdStr =
                dsFile.Tables[0].Columns.Contains("InstanciaFirebird")
                    ? Helper.ToStringOrNull(dsFile.Tables[0].Rows[0]["InstanciaFirebird"])
                    : nameof(InstanciasFirebird.Default);

            // An empty stored value is treated the same as a missing column.
            tipoServidorFirebirdStr = string.IsNullOrEmpty(tipoServidorFirebirdStr)
                ? nameof(InstanciasFirebird.Default)
                : tipoServidorFirebirdStr;
            var tipoServidorFirebird = Helper.ToEnum<InstanciasFirebird>(tipoServidorFirebirdStr);
            return new FbInstance {InstanciaFirebird = tipoServidorFirebird, TipoBuild = tipoBuild.Value};
        }

        /// <summary>
        /// The catch clauses run from most to least specific. Validation errors keep their own
        /// message, a ResponseException already carries a response that is converted as is, and
        /// anything else gets a generic message with the innermost exception text.
        /// </summary>
        public static SingleResponse<FbInstance> RetornarInstancia()
        {
            try
            {
                return new SingleResponse<FbInstance>(CriarFbInstanceInternal());
            }
            catch (RuleValidationException exc)
            {
                return new SingleResponse<FbInstance>(exc);
            }
            catch (ResponseException resExc)
            {
                return resExc.Response.ToSingleResponse<FbInstance>();
            }
            catch (Exception exc)
            {
                return new SingleResponse<FbInstance>(false,
                    $"Erro ao analisar o arquivo de configuração ({exc.GetInnerMostExceptionMessage()}).");
            }
        }

        /// <summary>
        /// Defaults come from FbConstantes, with pooling on. NomeServer and PathServer are left
        /// unset for the caller to fill.
        /// </summary>
        private static FbSettings CriarPropriedadesPadraoInternal()
        {
            return new FbSettings
            {
                DatabaseName = FbConstantes.Database,
                UserName = FbConstantes.FbUser,
                Password = FbConstantes.FbPass,
                Port = FbConstantes.PortaFirebirdDefault,
                UsePool = true
            };
        }

        /// <summary>
        /// Combines the default settings with the server name and path chosen by build type. A null
        /// config becomes a validation error instead of a null reference later.
        /// </summary>
        private static FbSettings CriarFbSettingsInternal(TipoBuildEnum tipoBuild)
        {
            var serverConfigInfo = CriarServerConfigInfoInternal(tipoBuild);
            if (serverConfigInfo == null)
            {
                throw new RuleValidationException("Não foi possível ler as configurações.");
            }

            var settings = CriarPropriedadesPadraoInternal();
            settings.NomeServer = serverConfigInfo.ServerName;
            settings.PathServer = serverConfigInfo.PathServer;
            return settings;
        }

        /// <summary>
        /// The instance must be read first, because the settings depend on its build type. The
        /// usarPool argument overrides the default pooling. Any exception, including those from the
        /// two helpers, becomes a failed response.
        /// </summary>
        public static SingleResponse<FbEnvironment> RetornarAmbiente(Boolean testarConexao, Boolean usarPool)
        {
            try
            {
                var env = new FbEnvironment();

                env.Instance = CriarFbInstanceInternal();
                env.Settings = CriarFbSettingsInternal(env.Instance.TipoBuild);
                env.Settings.UsePool = usarPool;

                // The && short-circuits, so the service is checked only when a connection test was
                // requested. Status is filled only if the service check and the status load both
                // succeed. Otherwise the call still succeeds and Status stays unset.
                if (testarConexao && ConnectionFirebirdHelper.VerificarServicoFirebird(env.Instance, null))
                {
                    //Carregamos parametros
                    var response =
                        ConnectionFirebirdHelper.CarregarParametrosStatusFirebirdServer(env.Instance, env.Settings, null);
                    if (response.Success)
                    {
                        env.Status = response.Model;
                    }
                }

                return new SingleResponse<FbEnvironment>(env);
            }
            catch (Exception exc)
            {
                return new SingleResponse<FbEnvironment>(exc);
            }
        }

        /// <summary>
        /// Reads no file. The client defaults leave NomeServer and PathServer unset.
        /// </summary>
        public static SingleResponse<FbEnvironment> RetornarAmbienteClientePadrao()
        {
            return new SingleResponse<FbEnvironment>(new FbEnvironment
            {
                Instance = new FbInstance
                {
                    InstanciaFirebird = InstanciasFirebird.Default,
                    TipoBuild = TipoBuildEnum.Client
                },
                Settings = CriarPropriedadesPadraoInternal()
            });
        }

        /// <summary>
        /// Builds an environment without reading any config file, pointing at this machine's host
        /// name and app data folder with default credentials.
        /// </summary>
        private static FbEnvironment CriarAmbienteInternal(InstanciasFirebird instancia, TipoBuildEnum build)
        {
            var env = new FbEnvironment();
            env.Instance = new FbInstance
            {
                InstanciaFirebird = instancia,
                TipoBuild = build
            };
            env.Settings = CriarPropriedadesPadraoInternal();
            env.Settings.NomeServer = Dns.GetHostName();
            env.Settings.PathServer = PathHelper.AppDataFolder;
            return env;
        }

        public static SingleResponse<FbEnvironment> RetornarAmbienteLocal()
        {
            return new SingleResponse<FbEnvironment>(CriarAmbienteInternal(InstanciasFirebird.Default,
                TipoBuildEnum.Local));
        }

        /// <summary>
        /// Unlike RetornarAmbienteLocal, the caller chooses the Firebird instance.
        /// </summary>
        public static SingleResponse<FbEnvironment> RetornarAmbienteRedeServidor(InstanciasFirebird instancia)
        {
            return new SingleResponse<FbEnvironment>(CriarAmbienteInternal(instancia, TipoBuildEnum.Server));
        }

        /// <summary>
        /// An instance method, unlike the rest of the class. It connects to the local server with
        /// fixed credentials on port 3059, against the database at PathHelper.ArquivoBD, and sets
        /// the SYSDBA password to FbConstantes.FbPassFirebirdConsumer.
        /// </summary>
        public IExecutionResponse AlterarSenhaSysDba()
        {
            var cn = new FbConnection();
            try
            {
                String strConnection =
                    $@"Server=localhost;User=SYSDBA;Password=masterkey;Port=3059;Database={PathHelper.ArquivoBD}";
                cn.ConnectionString = strConnection;
                var cmd = new FbCommand();
                cmd.Connection = cn;
                cmd.CommandText = "ALTER USER sysdba PASSWORD '" + FbConstantes.FbPassFirebirdConsumer + "'";
                // Errors from Open or ExecuteNonQuery are returned as a failed response. The
                // finally block still closes and disposes the connection.
                cn.Open();
                cmd.ExecuteNonQuery();

                return new ExecutionResponse();
            }
            catch (Exception exc)
            {
                return new ExecutionResponse(exc);
            }
            finally
            {
                cn.Close();
                cn.Dispose();
            }
        }

        /// <summary>
        ///     Exclui o arquivo de versão da aplicação
        /// </summary>
        public static IExecutionResponse ExcluirArquivoVersao()
        {
            try
            {
                // File.Delete does not throw when the file is absent, so a missing version file
                // still reports success.
                File.Delete(PathHelper.ArquivoConfigServidor);
                return new ExecutionResponse(true, "Exclusão do arquivo de versão realizada com sucesso.");
            }
            catch (Exception exc)
            {
                return new ExecutionResponse(exc);
            }
        }

        /// <summary>
        ///     Excluir os arquivos (se existirem) de configuração servidor e cliente
        /// </summary>
        public static IExecutionResponse ExcluirArquivosConfig()
        {
            try
            {
                if (File.Exists(PathHelper.ArquivoConfigCliente))
                {
                    File.Delete(PathHelper.ArquivoConfigCliente);
                }

                if (File.Exists(PathHelper.ArquivoConfigServidor))
                {
                    File.Delete(PathHelper.ArquivoConfigServidor);
                }

                return new ExecutionResponse(true, "Exclusão dos arquivos realizada com sucesso.");
            }
            catch (Exception exc)
            {
                return new ExecutionResponse(exc);
            }
        }
    }
}
