/*
 * Loads every row of the Permissao table, sorted by Descricao, into a DataTable. The connection is
 * handled by the inherited data adapter. Failures come back wrapped, with the original exception
 * as the inner exception.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsPermissao : clsConexao
    {
        public int Codigo { get; set; }
        public String Tipo { get; set; }
        public String Recurso { get; set; }
        public String Descricao { get; set; }

        public clsPermissao(String conexao) : base(conexao)
        {
        }

        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();

            try
            {
                this.objCommand.Parameters.Clear();
                this.objCommand.CommandText = "SELECT * FROM Permissao ORDER BY Descricao";
                this.objAdapter.SelectCommand = this.objCommand;
                // Fill opens the closed connection for the query and closes it again, so this
                // method does not call Open or Close.
                this.objAdapter.Fill(dt);
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dt;
        }
    }
}
