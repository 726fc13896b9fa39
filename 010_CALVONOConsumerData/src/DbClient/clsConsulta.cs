/*
 * Runs SQL supplied by callers against the Firebird database through members inherited from
 * clsConexao: a query filled into a DataTable, a single non-query statement, or a multi-statement
 * script. The first two accept optional FbParameter objects, which replace any parameters left on
 * the shared command by earlier calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsConsulta : clsConexao
    {
        #region Construtor

        public clsConsulta(string conexao) : base(conexao)
        {
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns an empty table when the query yields no rows; the adapter opens and closes the
        /// connection itself.
        /// </summary>
        public DataTable ExecutarConsulta(string sql, IEnumerable<FbParameter> parametros = null)
        {
            var tabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();

                if (parametros != null)
                    objCommand.Parameters.AddRange(parametros);

                objCommand.CommandText = sql;
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception erro)
            {
                // Callers receive only the message, because the original exception is not attached
                // as InnerException.
                throw new Exception(erro.Message);
            }

            return tabela;
        }

        public void ExecutarCommand(string sql, IEnumerable<FbParameter> parametros = null)
        {
            try
            {
                objCommand.Parameters.Clear();

                if (parametros != null)
                    objCommand.Parameters.AddRange(parametros);

                objCommand.CommandText = sql;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Opens the shared connection directly and does not use objCommand, so no parameters can
        /// be bound and any values must already be in the script text.
        /// </summary>
        public void ExecutarScript(string sql)
        {
            try
            {
                objConn.Open();

                // Parse splits the text into separate statements, which the batch runs in order on
                // the open connection, and the true argument turns on auto-commit.
                var script = new FbScript(sql);
                script.Parse();

                var execution = new FbBatchExecution(objConn);
                execution.AppendSqlStatements(script);
                execution.Execute(true);
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        #endregion
    }
}
