/*
 * Reads and updates rows of the Firebird table ProdutosTamanhos, which holds a code, a sigla and a
 * description. The inherited command and connection are reused across calls, so each method clears
 * the old parameters first. Pesquisar loads one row into the properties, Alterar writes them back
 * by Codigo, and ListarTodos returns every row. Exceptions are rethrown as a plain Exception that
 * wraps the original.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsProdutosTamanhos: clsConexao
    {
        public clsProdutosTamanhos(string conexao) : base(conexao)
        { 
        }

        /// <summary>
        /// Filled by Pesquisar and used by Alterar as the key that selects the row to update.
        /// </summary>
        public int Codigo { get; set; }
        public string Sigla { get; set; }
        public string Descricao { get; set; }

        public void Alterar()
        {
            try
            {
                // Both Sigla and Descricao are overwritten from the properties. If no row has this
                // Codigo, nothing is updated and no error is raised.
                objCommand.CommandText = @"UPDATE
                                                ProdutosTamanhos
                                              SET
                                                Sigla=@Sigla,
                                                Descricao=@Descricao
                                              WHERE
                                                Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Sigla", FbDbType.VarChar).Value = Sigla;
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
        }

        public bool Pesquisar(int codigo)
        {
            bool retorno = false;
            try
            {
                objCommand.CommandText = @"SELECT
                                                *
                                           FROM ProdutosTamanhos
                                           WHERE
                                                Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // When no row matches, the properties stay unchanged and false is returned.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    Sigla = objReader["Sigla"].ToString();
                    retorno = true;
                }
                objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
            return retorno;
        }

        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                // Returns all rows sorted by code, with no deletion filter. Fill opens and closes
                // the connection itself because the connection is closed at this point.
                objCommand.CommandText = "SELECT * FROM ProdutosTamanhos ORDER BY Codigo ";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }
    }
}
