/*
 * Base class for the table classes. It owns one Firebird connection, one command bound to that
 * connection, one data adapter and a reader slot, all protected so that subclasses run their SQL
 * through them. Besides the connection string accessors and a connectivity test, it drives
 * Firebird backup and restore services on the same connection string. Before a restore it ends
 * other attachments and clears pools so the restore can replace the database. The Db Utils helpers
 * turn DBNull into null for nullable reads, and the transaction hooks let one instance run its
 * command on another instance's connection and transaction.
 */
using Consumer.CommonObjects.Responses;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;
using CALVONO.Common.Extensions;
using System;
using System.Data;
using System.IO;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsConexao
    {
        #region campos de conexao
        protected FbCommand objCommand;
        protected FbDataAdapter objAdapter;
        protected FbConnection objConn;
        protected FbDataReader objReader;
        #endregion
        #region Propriedades
        public string Conexao { get; private set; }
        /// <summary>
        /// Static, so every instance shares it. ServiceOutput overwrites it with each restore
        /// message, so it keeps only the last one.
        /// </summary>
        private static string ultimoDetalheRestore { get; set; }
        #endregion
        #region Construtor
        /// <summary>
        /// The adapter gets no SelectCommand here; subclasses assign objCommand to it before each
        /// Fill.
        /// </summary>
        public clsConexao(string conexao)
        {
            Conexao = conexao;
            objConn = new FbConnection();
            objConn.ConnectionString = Conexao;
            objCommand = new FbCommand();
            objCommand.Connection = objConn;
            objAdapter = new FbDataAdapter();
        }
        #endregion
        #region Métodos de conexão
        /// <summary>
        /// Reads the live connection string, which can differ from Conexao after
        /// SetarStringConexao, because Conexao is set only in the constructor.
        /// </summary>
        public string ObterStringConexao()
        {
            return objConn.ConnectionString;
        }
        public void SetarStringConexao(string stringConexao)
        {
            objConn.ConnectionString = stringConexao;
        }
        /// <summary>
        /// Opens and then closes the connection to prove the string works. Success returns a
        /// default ExecutionResponse; failure returns a response built with false and the detailed
        /// exception text instead of throwing.
        /// </summary>
        public IExecutionResponse TestarConexao()
        {
            try
            {
                objConn.Open();
                objConn.Close();
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                string mensagem = ex.RetornaExcecaoDetalhada();
                return new ExecutionResponse(false, mensagem);
            }
        }
        /// <summary>
        /// Any failure returns null instead of throwing. ExecuteScalar takes the first row of
        /// Config; if Config is empty it returns null, and Convert.ToDateTime(null) gives
        /// DateTime.MinValue, not null.
        /// </summary>
        public DateTime? ObterDataHoraServidor()
        {
            try
            {
                objCommand.CommandText = "SELECT CURRENT_TIMESTAMP FROM Config";
                objConn.Open();
                return Convert.ToDateTime(objCommand.ExecuteScalar());
            }
            catch
            {
                return null;
            }
            finally
            {
                objConn.Close();
            }
        }
        /// <summary>
        /// ClearAllPools drops this process's pooled connections before the backup service
        /// attaches. The method returns true whenever Execute returns, so failures surface as
        /// exceptions, never as false.
        /// </summary>
        public bool Backup(string arquivoDestino)
        {
            FbConnection.ClearAllPools();
            FbBackup bkup = new FbBackup();
            bkup.ConnectionString = objConn.ConnectionString;
            bkup.BackupFiles.Add(new FbBackupFile(arquivoDestino, 2048));
            bkup.Verbose = true;
            bkup.Options = FbBackupFlags.IgnoreLimbo;
            bkup.Execute();

            return true;
        }
        /// <summary>
        /// File.Create creates or overwrites the destination, and the service writes the backup
        /// into that stream. The using block closes the file even if Execute throws.
        /// </summary>
        public void BackupViaStream(string arquivoDestino)
        {
            FbConnection.ClearAllPools();
            FbStreamingBackup bkup = new FbStreamingBackup();
            bkup.ConnectionString = objConn.ConnectionString;
            bkup.Options = FbBackupFlags.IgnoreLimbo;
            using (FileStream outFile = File.Create(arquivoDestino))
            {
                bkup.OutputStream = outFile;
                bkup.Execute();
            }
        }
        /// <summary>
        /// Deleting the MON$ATTACHMENTS rows other than CURRENT_CONNECTION makes Firebird end those
        /// attachments. The pool is then cleared so this process keeps no stale pooled connection,
        /// and finally closes the connection if the statement failed while it was open.
        /// </summary>
        public IExecutionResponse FinalizarConexoesAtivas()
        {
            try
            {
                objCommand.CommandText = @"DELETE FROM MON$ATTACHMENTS WHERE MON$ATTACHMENT_ID<>CURRENT_CONNECTION";
                objConn.Open();
                objCommand.ExecuteScalar();
                objConn.Close();
                FbConnection.ClearAllPools();

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
            finally
            {
                if (objConn.State == ConnectionState.Open) objConn.Close();
            }
        }
        /// <summary>
        /// Follows the same order as RestoreSemOutput: end other attachments, close, clear pools,
        /// then restore with Create | Replace, so the backup overwrites the database named by the
        /// connection string, with 0x1000 (4096-byte) pages. Progress messages go to ServiceOutput.
        /// The log call runs only after a successful restore, and any failure becomes an error
        /// response.
        /// </summary>
        public IExecutionResponse RestoreViaStream(string arquivoBackup, string origem = null, string usuario = null)
        {
            try
            {
                objCommand.CommandText = @"DELETE FROM MON$ATTACHMENTS WHERE MON$ATTACHMENT_ID<>CURRENT_CONNECTION";
                objConn.Open();
                // This connection is closed before the restore runs.
                objCommand.ExecuteScalar();
                objConn.Close();
                FbConnection.ClearAllPools();

                using (FileStream inFile = File.OpenRead(arquivoBackup))
                {
                    FbStreamingRestore rest = new FbStreamingRestore();
                    rest.ConnectionString = objConn.ConnectionString;
                    rest.InputStream = inFile;
                    rest.Verbose = true;
                    rest.PageSize = 0x1000;
                    rest.Options = FbRestoreFlags.Create | FbRestoreFlags.Replace;
                    rest.ServiceOutput += ServiceOutput;
                    rest.Execute();
                }
                SalvarLogRestore(origem, usuario);
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
            finally
            {
                if (objConn.State == ConnectionState.Open) objConn.Close();
            }
        }
        public IExecutionResponse RestoreSemOutput(string arquivoBackup, string origem = null, string usuario = null)
        {
            try
            {
                objCommand.CommandText = @"DELETE FROM MON$ATTACHMENTS WHERE MON$ATTACHMENT_ID<>CURRENT_CONNECTION";
                objConn.Open();
                objCommand.ExecuteScalar();
                objConn.Close();
                FbConnection.ClearAllPools();

                FbRestore rest = new FbRestore();
                rest.ConnectionString = objConn.ConnectionString;
                rest.BackupFiles.Add(new FbBackupFile(arquivoBackup, 2048));
                rest.Verbose = true;
                rest.PageSize = 0x1000;
                rest.Options = FbRestoreFlags.Create | FbRestoreFlags.Replace;
                rest.Execute();

                // A restore started by the integrity test skips the log call. Every other origin,
                // including null, reaches SalvarLogRestore.
                if (origem != "TestarIntegridadeBackup")
                {
                    SalvarLogRestore(origem, usuario);
                }
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
            finally
            {
                if (objConn.State == ConnectionState.Open) objConn.Close();
            }
        }
        /// <summary>
        /// Builds text with a User line, using a fixed placeholder when usuario is null, then an
        /// Origem line, and an Extra Info line only when extraInfo is non-empty. Any exception
        /// raised while building the text is swallowed.
        /// </summary>
        public static void SalvarLogRestore(string origem = null, string usuario = null, string extraInfo = null)
        {
            try
            {
                usuario = usuario ?? "sem usuário definido";
                string extraText = $"Origem: {origem ?? "indefinida"}";
                if (!string.IsNullOrEmpty(extraInfo))
                {
                    extraText += Environment.NewLine;
                    extraText += $"Extra Info: {extraInfo}";
                }
                extraText = $"User: {usuario}" + Environment.NewLine + extraText;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Handles each restore service message by storing it in the static field and writing it to
        /// the console.
        /// </summary>
        private static void ServiceOutput(object sender, ServiceOutputEventArgs e)
        {
            ultimoDetalheRestore = e.Message;
            Console.WriteLine(e.Message);
        }
        #endregion

        #region Db Utils

        /// <summary>
        /// Only DBNull.Value maps to null. Any other value, including a C# null, goes to Convert,
        /// so a null object becomes 0 in the numeric helpers and DateTime.MinValue in the date
        /// helper.
        /// </summary>
        public DateTime? ReaderToNullDateTime(object obj)
        {
            if (obj != DBNull.Value) return Convert.ToDateTime(obj);
            return null;
        }
        public Int16? ReaderToNullInt16(object obj)
        {
            if (obj != DBNull.Value) return Convert.ToInt16(obj);
            return null;
        }
        public int? ReaderToNullInt32(object obj)
        {
            if (obj != DBNull.Value) return Convert.ToInt32(obj);
            return null;
        }
        public Int64? ReaderToNullInt64(object obj)
        {
            if (obj != DBNull.Value) return Convert.ToInt64(obj);
            return null;
        }
        public decimal? ReaderToNullDecimal(object obj)
        {
            if (obj != DBNull.Value) return Convert.ToDecimal(obj);
            return null;
        }
        public string ReaderToNullString(object obj)
        {
            if (obj != DBNull.Value) return obj.ToString();
            return null;
        }

        #endregion

        #region ganchos transacao e comando
        /// <summary>
        /// Permite criar uma instancia de comando que ja está com a propriedade Connection preenchida.
        /// Ao trabalhar com hierarquia de classes com transações aninhadas informar connection externa evita abertura de connections 
        /// desnecessárias
        /// </summary>
        /// <returns></returns>
        public FbCommand CriarComando()
        {
            var command = new FbCommand();
            command.Connection = objConn;
            return command;
        }

        /// <summary>
        /// BeginTransaction requires objConn to be open already. The returned transaction is not
        /// stored in objCommand.Transaction, and EntrarNaTransacao copies only that property, so
        /// the caller must assign it there before other instances join.
        /// </summary>
        public FbTransaction CriarTransacao()
        {
            return objConn.BeginTransaction();
        }

        /// <summary>
        /// Runs this instance's commands on the other instance's connection, inside the transaction
        /// its command holds. A method that opens its connection only while objCommand.Transaction
        /// is null then writes within that transaction, and its Close only touches this instance's
        /// unopened connection; the other instance commits or rolls back and closes.
        /// </summary>
        public void EntrarNaTransacao(clsConexao outra)
        {
            objCommand.Connection = outra.objConn;
            objCommand.Transaction = outra.objCommand.Transaction;
        }
        #endregion
    }
}
