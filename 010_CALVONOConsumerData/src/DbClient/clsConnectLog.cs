/*
 * Writes and reads connection log entries in the Firebird table ConnectLog using the command,
 * connection and adapter inherited from clsConexao. Inserir adds one entry and stores the new
 * row's Codigo on the instance. ListarTodos returns recent entries joined with user names as a
 * DataTable.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsConnectLog : clsConexao
    {
        #region Propriedades

        public int Codigo { get; set; }
        public int? CodigoUsuario { get; set; }
        public string Tipo { get; set; }
        public string Observacao { get; set; }
        public DateTime DataHora { get; set; }

        #endregion

        #region Construtor

        public clsConnectLog(string conexao) : base(conexao)
        {
        }

        #endregion

        #region Métodos

        public void Inserir()
        {
            try
            {
                // RETURNING Codigo lets ExecuteScalar return the new row's key in the same round
                // trip, and the result is then stored in Codigo.
                objCommand.CommandText = "INSERT INTO ConnectLog (CodigoUsuario, Tipo, Observacao, DataHora) " +
                                         "VALUES (@CodigoUsuario, @Tipo, @Observacao, @DataHora) RETURNING Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoUsuario", CodigoUsuario);
                objCommand.Parameters.AddWithValue("@Tipo", Tipo);
                objCommand.Parameters.AddWithValue("@Observacao", Observacao);
                // The timestamp is the machine's current local time at insert; the DataHora
                // property is not read.
                objCommand.Parameters.AddWithValue("@DataHora", DateTime.Now);

                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Fill opens and closes the connection itself when it is closed, so there is no explicit
        /// Open or Close here. The INNER JOIN drops entries whose CodigoUsuario is null or has no
        /// vwUsuarios row. ORDER BY Codigo DESC puts the highest codes first, so with the default
        /// limit of 10 at most 10 rows come back.
        /// </summary>
        public DataTable ListarTodos(int limit = 10)
        {
            var data = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@limit", limit);

                objCommand.CommandText = "SELECT FIRST @limit ConnectLog.*, vwUsuarios.Nome FROM ConnectLog " +
                                         "INNER JOIN vwUsuarios ON vwUsuarios.Codigo = ConnectLog.CodigoUsuario " +
                                         "ORDER BY Codigo DESC";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(data);
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }

            return data;
        }
        #endregion
    }
}
