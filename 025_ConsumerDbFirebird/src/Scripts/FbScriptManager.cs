using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using FirebirdSql.Data.FirebirdClient;
using System;

namespace Consumer.Db.Firebird.Scripts
{
    public class FbScriptManager
    {
        private ILogger logger;
        private string connectionString;

        public FbScriptManager(ILogger logger, string connection)
        {
            this.logger = logger;
            this.connectionString = connection;
        }

        public SingleResponse<string> ExecuteUpdateScriptFileContent(string scriptSQL, string identificador, bool continueAfterError, Action<string> display)
        {
            int indiceComando = -1;
            int comandosSucesso = 0;
            int comandosErro = 0;
            string comandoEmExecucao = null;

            try
            {
                // Splitting on the marker drops empty pieces. Pieces that are only whitespace are
                // removed later, after Trim.
                string[] listaComandos = scriptSQL.Split(new string[] { "/*new*/" }, StringSplitOptions.RemoveEmptyEntries);

                // All pools are cleared before running, so the script uses a new physical
                // connection.
                FbConnection.ClearAllPools();

                using (FbConnection sqlConnection = new FbConnection(this.connectionString))
                {
                    // One command object is reused for every statement by replacing its
                    // CommandText.
                    FbCommand cmd = sqlConnection.CreateCommand();
                    sqlConnection.Open();

                    for (int i = 0; i < listaComandos.Length; i++)
                    {
                        indiceComando = i;
                        //Armazendo em variavel comandoExecutado para caso dê erro de index fora da lista
                        comandoEmExecucao = listaComandos[i].Trim();

                        if (!string.IsNullOrEmpty(comandoEmExecucao))
                        {
                            if (display != null)
                            {
                                display(comandoEmExecucao);
                            }

                            cmd.CommandText = comandoEmExecucao;

                            try
                            {
                                cmd.ExecuteNonQuery();
                                comandosSucesso++;

                                if (display != null)
                                {
                                    display("Sucesso!");
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failing statement is logged with the caller's identifier
                                // before the exception itself.
                                logger?.WriteInfo($"{identificador}: {comandoEmExecucao}");
                                logger?.WriteException(ex);

                                if (display != null)
                                {
                                    display(ex.Message);
                                }

                                comandosErro++;
                                // Rethrowing sends control to the outer catch, which reports
                                // indiceComando and comandoEmExecucao as they were when the
                                // failure happened.
                                if (!continueAfterError)
                                {
                                    throw;
                                }
                            }
                        }
                    }

                    sqlConnection.Close();
                }

                string msg = String.Format("Todos os scripts foram executados com sucesso: {0}.", comandosSucesso);

                // With continueAfterError, the response is still successful; only the message
                // changes to the error count. For example, 5 statements with 2 failures report
                // "erro(s) ... 2" and Success true.
                if (comandosErro > 0)
                {
                    msg = String.Format("Ocorreram erro(s) na execução dos scripts: {0}!", comandosErro);
                }

                return new SingleResponse<string>(true, msg);
            }
            catch (Exception ex)
            {
                // indiceComando stays -1 when the failure happens before the loop, such as during
                // Split or Open. The exception is attached so callers can inspect it.
                return new SingleResponse<string>(false, String.Format("Ocorreu um erro ao executar o script {0}.", indiceComando), comandoEmExecucao)
                {
                    Exception = ex
                };
            }
        }
    }
}
