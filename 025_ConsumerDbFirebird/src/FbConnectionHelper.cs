/*
 * Tests, opens and classifies connections to a Firebird server, and resolves the connection for
 * the current environment. The TestarConexao overloads all end in the single-string overload,
 * which opens and closes a connection and reports the outcome as an ExecutionResponse. The
 * overloads differ only in how they build the connection string: by hand from host and path, or
 * through FbConnectionBuilder. GetConnection loads the environment from FbConfigHelper and
 * refreshes its service status through ConnectionFirebirdHelper when needed. It then builds the
 * connection string and tests it. Several methods call FbConnection.ClearAllPools, which discards
 * pooled connections for the whole process, not just for one connection string.
 */
using Consumer.Abstractions;
using Consumer.Abstractions.Services;
using Consumer.Common;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.FireBirdv2;
using Consumer.Utils.Extensions.Responses;
using Consumer.WindowsDesktop.Services;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace Consumer.Db.Firebird
{
    public static class FbConnectionHelper
    {
        public static SingleResponse<string> GetVersion(string connection)
        {
            // rdb$database always holds exactly one row, so the scalar query returns a single
            // ENGINE_VERSION value.
            const string statement = "select rdb$get_context('SYSTEM', 'ENGINE_VERSION') as Version from rdb$database;";

            try
            {
                string version = null;

                // Clearing the pools first means the Open below creates a new physical connection
                // instead of reusing a pooled one.
                FbConnection.ClearAllPools();
                FbConnection sqlConnection = new FbConnection(connection);
                FbCommand cmd = new FbCommand(statement, sqlConnection);
                sqlConnection.Open();

                object result = cmd.ExecuteScalar();
                // If the scalar is not a string (for example DBNull), version stays null and the
                // response still carries that null as its model.
                if (result is string value)
                {
                    version = value;
                }

                sqlConnection.Close();

                return new SingleResponse<string>(version);
            }
            catch (Exception ex)
            {
                // An exception from Open, ExecuteScalar or Close is returned as a failed response
                // with the exception attached; nothing is thrown to the caller.
                return new SingleResponse<string>(ex, "Ocorreu um erro ao selecionar a versão do Firebird.");
            }
        }

        public static void LimparPools()
        {
            FbConnection.ClearAllPools();
        }

        /// <summary>
        /// Unlike TestarConexao, this method keeps the pools and runs a real query. It succeeds
        /// only if the server answers a statement, not just the connection handshake.
        /// </summary>
        public static IExecutionResponse VerificarConexao(string conexao, int timeoutSegundos)
        {
            try
            {
                using (FbConnection sqlConnection = new FbConnection(conexao))
                {
                    sqlConnection.Open();

                    // Executar uma consulta simples para validar
                    using (FbCommand cmd = new FbCommand("select 1 from rdb$database", sqlConnection))
                    {
                        // CommandTimeout limits only the query; the time Open may take is governed
                        // by the connection string.
                        cmd.CommandTimeout = timeoutSegundos;
                        cmd.ExecuteScalar();
                    }
                }

                return new ExecutionResponse(true, "Conexão estabelecida com sucesso!");
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex, "Ocorreu um erro ao verificar a conexão.");
            }
        }

        /// <summary>
        /// Walks the exception and its chain of InnerException values. It returns true at the first
        /// level that is an FbException, SocketException or TimeoutException, and false once the
        /// chain ends, including for a null argument.
        /// </summary>
        public static bool EhFalhaDoServidor(Exception falha)
        {
            Exception Falha = falha;
            while (Falha != null)
            {
                if (Falha is FbException || Falha is SocketException || Falha is TimeoutException)
                {
                    return true;
                }

                Falha = Falha.InnerException;
            }

            return false;
        }

        /// <summary>
        /// The one-argument form always clears every pool before testing.
        /// </summary>
        public static IExecutionResponse TestarConexao(string conexao)
        {
            return FbConnectionHelper.TestarConexao(conexao, true);
        }

        /// <summary>
        /// Success means only that Open completed; no statement is executed. Any exception becomes
        /// a failed response.
        /// </summary>
        public static IExecutionResponse TestarConexao(string conexao, bool limparPools)
        {
            try
            {
                if (limparPools)
                {
                    FbConnection.ClearAllPools();
                }

                FbConnection sqlConnection = new FbConnection(conexao);

                sqlConnection.Open();
                sqlConnection.Close();

                return new ExecutionResponse(true, "Conexão estabelecida com sucesso!");
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex, "Ocorreu um erro ao testar a conexão.");
            }
        }

        /// <summary>
        /// Builds the connection string by hand, always with the SYSDBA user and the CONSUMER.FDB
        /// file inside path. Default selects FbPass and port 3050; every other enum value selects
        /// FbPassFirebirdConsumer and port 3059.
        /// </summary>
        public static IExecutionResponse TestarConexao(string host, string path, InstanciasFirebird instanciaFirebird)
        {
            string connectionString;

            if (instanciaFirebird == InstanciasFirebird.Default)
            {
                // The separator comes from the machine running this code. For example, path
                // "D:\Dados" on Windows gives Database=D:\Dados\CONSUMER.FDB.
                connectionString = "Server=" + host + ";User=SYSDBA;Password=" + FbConstantes.FbPass + ";Port=" + FbConstantes.PortaFirebirdDefault + "; Database=" + path + Path.DirectorySeparatorChar + "CONSUMER.FDB";
            }
            else
            {
                connectionString = "Server=" + host + ";User=SYSDBA;Password=" + FbConstantes.FbPassFirebirdConsumer + ";Port=" + FbConstantes.PortaFirebirdConsumer + "; Database=" + path + Path.DirectorySeparatorChar + "CONSUMER.FDB";
            }

            return FbConnectionHelper.TestarConexao(connectionString);
        }

        public static IExecutionResponse TestarConexao(FbInstance instance, FbSettings settings, FbServiceStatus status)
        {
            return FbConnectionHelper.TestarConexao(FbConnectionBuilder.GetConnectionString(instance, settings, false));
        }

        public static IExecutionResponse TestarConexao(FbEnvironment env)
        {
            return FbConnectionHelper.TestarConexao(FbConnectionBuilder.GetConnectionString(env.Instance, env.Settings, false));
        }

        /// <summary>
        /// Both instance types are tried, and each test clears the pools. When both connect,
        /// FirebirdConsumer is reported because its check runs second and overwrites the Default
        /// result.
        /// </summary>
        public static SingleResponse<InstanciasFirebird> VerificarTipoInstanciaFirebirdInstalada(FbSettings settings)
        {
            InstanciasFirebird? instanciaFirebird = null;

            if (FbConnectionHelper.TestarConexao(settings.NomeServer, settings.PathServer, InstanciasFirebird.Default).Success)
            {
                instanciaFirebird = InstanciasFirebird.Default;
            }

            if (FbConnectionHelper.TestarConexao(settings.NomeServer, settings.PathServer, InstanciasFirebird.FirebirdConsumer).Success)
            {
                instanciaFirebird = InstanciasFirebird.FirebirdConsumer;
            }

            if (instanciaFirebird.HasValue)
            {
                return new SingleResponse<InstanciasFirebird>(instanciaFirebird.Value);
            }
            else
            {
                return new SingleResponse<InstanciasFirebird>(false, "Nenhuma instalação encontrada");
            }
        }

        /// <summary>
        /// This overload always clears all pools during the connection test.
        /// </summary>
        public static SingleResponse<FbConnectionInfo> GetConnection(bool entity, bool usePool)
        {
            return FbConnectionHelper.GetConnection(entity, usePool, true);
        }

        /// <summary>
        /// Any failure from RetornarAmbiente or from reloading the status is converted and returned
        /// before a connection string is built.
        /// </summary>
        public static SingleResponse<FbConnectionInfo> GetConnection(bool entity, bool usePool, bool clearPools)
        {
            SingleResponse<FbEnvironment> environment = FbConfigHelper.RetornarAmbiente(true, usePool);

            if (!environment.Success)
            {
                return environment.ToSingleResponse<FbConnectionInfo>();
            }

            FbConnectionInfo info = new FbConnectionInfo()
            {
                Environment = environment.Model
            };

            // The status is reloaded only when VerificarServicoFirebird asks for it: when the
            // status is null, or when a client or workstation build sees the service present but
            // the server unreachable.
            if (ConnectionFirebirdHelper.VerificarServicoFirebird(info.Environment.Instance, info.Environment.Status))
            {
                var getStatus = ConnectionFirebirdHelper.CarregarParametrosStatusFirebirdServer(info.Environment.Instance, info.Environment.Settings, null);
                if (!getStatus.Success)
                {
                    return getStatus.ToSingleResponse<FbConnectionInfo>();
                }

                info.Environment.Status = getStatus.Model;
            }

            info.ConnectionString = FbConnectionBuilder.GetConnectionString(info.Environment);
            // The model is set to info even when the test failed, so callers can still inspect the
            // connection string and environment that were tried.
            SingleResponse<FbConnectionInfo> response = FbConnectionHelper.TestarConexao(info.ConnectionString, clearPools).ToSingleResponse<FbConnectionInfo>();
            response.Model = info;

            return response;
        }
    }
}
