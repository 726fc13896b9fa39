/*
 * Reads and writes rows of the Firebird table ProdutoTamanho. It uses the command, connection,
 * reader and adapter members inherited from clsConexao, and its public properties hold one row at
 * a time. Inserir and Alterar send the properties to the database, Pesquisar fills them from a
 * row, and Excluir marks a row as deleted without removing it. Every method reuses the same
 * inherited command, so each one sets its own SQL text and clears the earlier parameters before
 * adding its own. Any exception inside the try blocks is rethrown as a new Exception with the
 * original message and the original exception as InnerException.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using Consumer;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsProdutoTamanho : clsConexao
    {
        public clsProdutoTamanho(string conexao) : base(conexao)
        {
        }

        /// <summary>
        /// Key of the row: Inserir fills it from the value the database generates, Pesquisar fills
        /// it from the row it finds, and Alterar uses it to choose the row to update.
        /// </summary>
        public int Codigo { get; set; }
        public int CodigoProdutoPersonalizado { get; set; }
        public string Descricao { get; set; }
        public string Sigla { get; set; }
        public short QtdMaximaPartes { get; set; }
        /// <summary>
        /// Only Pesquisar sets this; neither Inserir nor Alterar sends it to the database.
        /// </summary>
        public DateTime DataInsert { get; set; }

        public void Inserir()
        {
            try
            {
                // RETURNING Codigo makes the INSERT give back the key the database assigned to the
                // new row, and ExecuteScalar below stores it in Codigo. Codigo itself is never
                // sent, so any value it held before the call is overwritten.
                objCommand.CommandText = @"INSERT INTO ProdutoTamanho
                                           (
                                                CodigoProdutoPersonalizado,
                                                Descricao,
                                                Sigla,
                                                QtdMaximaPartes
                                           )
                                           VALUES
                                           (
                                                @CodigoProdutoPersonalizado,
                                                @Descricao,
                                                @Sigla,
                                                @QtdMaximaPartes
                                           )
                                           RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoProdutoPersonalizado", FbDbType.Integer).Value = CodigoProdutoPersonalizado;
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Sigla", FbDbType.VarChar).Value = Sigla;                
                // The C# @ prefix here just names the QtdMaximaPartes property. AddWithValue
                // infers the parameter type from its short value instead of taking an explicit
                // FbDbType like the other parameters.
                objCommand.Parameters.AddWithValue("@QtdMaximaPartes", @QtdMaximaPartes);
                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // The wrapper keeps the message and puts the original exception in InnerException,
                // but callers see only the base Exception type.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
        }

        public void Alterar()
        {
            try
            {
                // Every listed column is overwritten from the properties, so they must all hold
                // the intended values first, for example after Pesquisar. If no row has this
                // Codigo, nothing changes and no error is raised, because the affected-row count
                // from ExecuteNonQuery is ignored.
                objCommand.CommandText = @"UPDATE
                                            ProdutoTamanho
                                          SET
                                            CodigoProdutoPersonalizado=@CodigoProdutoPersonalizado,
                                            Descricao=@Descricao,
                                            Sigla=@Sigla,                                            
                                            QtdMaximaPartes=@QtdMaximaPartes
                                          WHERE
                                            Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoProdutoPersonalizado", FbDbType.Integer).Value = CodigoProdutoPersonalizado;
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Sigla", FbDbType.VarChar).Value = Sigla;

                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
                objCommand.Parameters.AddWithValue("@QtdMaximaPartes", @QtdMaximaPartes);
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
                                           FROM ProdutoTamanho
                                           WHERE
                                                Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // If no row matches, the properties keep whatever they held before and the method
                // returns false.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoProdutoPersonalizado = Convert.ToInt32(objReader["CodigoProdutoPersonalizado"]);
                    // ToString turns a database null into an empty string here, while
                    // Convert.ToDateTime and Convert.ToInt32 throw on a null value.
                    Descricao = objReader["Descricao"].ToString();
                    Sigla = objReader["Sigla"].ToString();
                    DataInsert = Convert.ToDateTime(objReader["DataInsert"]);
                    QtdMaximaPartes = Common.Helper.ToInt16(objReader["QtdMaximaPartes"]);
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

        public void Excluir(int codigo)
        {
            try
            {
                // The new text is built from the Descricao already held by this object, not from
                // the stored row, so it matches row codigo only if the object was loaded for that
                // row first. For example, Descricao "Grande" becomes "* Excluído * Grande" before
                // Common.Helper.Truncate is given a limit of 30.
                string novodescricao = "* Excluído * " + Descricao;
                novodescricao = Common.Helper.Truncate(novodescricao, 30);
                // The row is kept. Only its description changes and DataDelete gets the server's
                // current timestamp, which is what the parameterless ListarTodos filters on.
                objCommand.CommandText = @"UPDATE ProdutoTamanho SET
                                            Descricao = @Descricao,
                                            DataDelete = CURRENT_TIMESTAMP
                                          WHERE
                                            Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = novodescricao;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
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

        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();
            try
            {
                // The connection is never opened here. DbDataAdapter.Fill opens a closed
                // connection itself and closes it again when it is done.
                objCommand.Parameters.Clear();
                // Returns only rows that Excluir has not marked, sorted by description.
                objCommand.CommandText = @"SELECT *
                    FROM ProdutoTamanho
                    WHERE
                    DataDelete IS NULL
                    ORDER BY Descricao";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }

        public DataTable ListarTodos(int CodigoProdutoPersonalizado)
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoProdutoPersonalizado", FbDbType.VarChar).Value = CodigoProdutoPersonalizado;
                // Unlike the parameterless overload, this query has no DataDelete filter, so sizes
                // marked by Excluir are included for the given product.
                objCommand.CommandText = @"SELECT *
                    FROM ProdutoTamanho
                    WHERE CodigoProdutoPersonalizado = @CodigoProdutoPersonalizado
                    ORDER BY Descricao";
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
