/*
 * Reads and writes rows of the CategoriaContas table, a tree of categories in which CodigoPai
 * points at a parent row and a null or zero CodigoPai marks a top-level category. The public
 * properties hold one record. Inserir and Alterar send them, Pesquisar fills them from one row,
 * and Inserir writes the generated Codigo back. Each write method opens the inherited connection,
 * runs the shared command and closes the connection in finally, while the DataTable queries leave
 * the connection to the adapter. The one command object is reused and its parameters are cleared
 * on every call, so calls on one instance must not overlap.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsCategoriaContas : clsConexao
    {
        public clsCategoriaContas(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int? CodigoPai { get; set; }
        public string Tipo { get; set; }
        public short? CodigoGrupoDRE { get; set; }

        /// <summary>
        /// Codigo is not sent. The RETURNING clause makes ExecuteScalar return the key the database
        /// assigns, and it is stored back so that a later Alterar or Pesquisar on this instance
        /// targets the new row.
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = @"INSERT INTO CategoriaContas (Descricao, CodigoPai, Tipo, CodigoGrupoDRE)
                           VALUES (@Descricao, @CodigoPai, @Tipo, @CodigoGrupoDRE) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.AddWithValue("@CodigoPai", CodigoPai);
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = Tipo;
                objCommand.Parameters.AddWithValue("@CodigoGrupoDRE", CodigoGrupoDRE);
                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // Failures are rethrown as a plain Exception with the same message and the
                // provider exception as InnerException, so callers reach the original only through
                // InnerException; finally still closes the connection.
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
                objCommand.CommandText = @"UPDATE CategoriaContas SET Descricao=@Descricao, CodigoPai=@CodigoPai,
                           Tipo=@Tipo, CodigoGrupoDRE=@CodigoGrupoDRE WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.AddWithValue("@CodigoPai", CodigoPai);
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = Tipo;
                objCommand.Parameters.AddWithValue("@CodigoGrupoDRE", CodigoGrupoDRE);
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
                objConn.Open();
                objCommand.ExecuteNonQuery();

                // A top-level category, with CodigoPai null or 0, passes its CodigoGrupoDRE to its
                // direct children on the still-open connection. For example, saving category 5
                // with no parent and group 3 sets CodigoGrupoDRE = 3 on every row whose CodigoPai
                // is 5, and leaves grandchildren untouched.
                if (CodigoPai == null || CodigoPai == 0)
                {
                    objCommand.CommandText = @"UPDATE CategoriaContas SET CodigoGrupoDRE=@CodigoGrupoDRE WHERE CodigoPai=@Codigo";
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.AddWithValue("@CodigoGrupoDRE", CodigoGrupoDRE);
                    objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
                    objCommand.ExecuteNonQuery();
                }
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

        /// <summary>
        /// Returns true and overwrites all five properties when the row exists. Otherwise it
        /// returns false and leaves the properties as they were, so check the result before using
        /// them.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool encontrou = false;
            try
            {
                objCommand.CommandText = @"SELECT * FROM CategoriaContas WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    // The two nullable columns go through the Common helpers instead of Convert,
                    // matching the int? and short? properties.
                    CodigoPai = CALVONO.Common.Helper.ToInt32OrNull(objReader["CodigoPai"]);
                    Tipo = objReader["Tipo"].ToString();
                    CodigoGrupoDRE = CALVONO.Common.Helper.ToInt16OrNull(objReader["CodigoGrupoDRE"]);
                    encontrou = true;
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
            return encontrou;
        }

        /// <summary>
        /// Lists the rows of one Tipo that have no ExcluidaEm value, in whatever order the database
        /// returns them. Fill opens and closes the connection itself when it is closed, which is
        /// why no Open or finally appears here.
        /// </summary>
        public DataTable ListarTodos(string tipo)
        {
            DataTable tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText =
                    @"SELECT * FROM CategoriaContas WHERE
                      Tipo = @Tipo and
                      ExcluidaEm is null";

                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = tipo;

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return tabela;
        }

        /// <summary>
        /// Returns only the direct children of the given code. There is no ExcluidaEm filter, so
        /// rows with ExcluidaEm set are included.
        /// </summary>
        public DataTable PesquisarFilhos(int codigo)
        {
            DataTable tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT * FROM CategoriaContas WHERE CodigoPai = @CodigoPai";
                objCommand.Parameters.Add("@CodigoPai", FbDbType.Integer).Value = codigo;
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return tabela;
        }

        /// <summary>
        /// Re-parents, in one statement, every row whose CodigoPai equals the old value. For
        /// example, old 5 and new 8 moves all children of 5 under 8, and their own Codigo and
        /// CodigoGrupoDRE stay as they were.
        /// </summary>
        public void AlterarCodigoPai(int? CodigoPaiAntigo, int? CodigoPaiNovo)
        {
            try
            {
                objCommand.CommandText = @"UPDATE CategoriaContas SET CodigoPai=@CodigoPaiNovo 
                                         WHERE CodigoPai=@CodigoPaiAntigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoPaiAntigo", CodigoPaiAntigo);
                objCommand.Parameters.AddWithValue("@CodigoPaiNovo", CodigoPaiNovo);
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
    }
}
