/*
 * Inserts, edits, looks up, soft-deletes and lists custom products (ProdutoPersonalizado), and
 * lists the sizes (ProdutoTamanho) linked to one product. Each method reads from or writes to the
 * public properties and uses the inherited command and connection. It clears the parameters, sets
 * the SQL, opens the connection and closes it in finally. Deleting only marks the row, so
 * ListarTodos hides deleted products while Pesquisar still finds them.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsProdutoPersonalizado : clsConexao
    {
        public clsProdutoPersonalizado(String conexao) : base(conexao)
        {
        }

        public int Codigo { get; set; }
        public String Descricao { get; set; }
        /// <summary>
        /// This value is set only by Pesquisar, from the database column; Inserir and Alterar never
        /// write it.
        /// </summary>
        public DateTime DataInsert { get; set; }

        public void Inserir()
        {
            try
            {
                this.objCommand.CommandText = "INSERT INTO ProdutoPersonalizado (Descricao) " +
                    "VALUES (@Descricao) RETURNING Codigo";

                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;

                this.objConn.Open();
                // RETURNING makes the insert give back the key the database generated.
                // ExecuteScalar reads it into Codigo, so the object can be used with Alterar
                // straight away.
                Codigo = Convert.ToInt32(this.objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        public void Alterar()
        {
            try
            {
                // Only Descricao changes; Codigo must already hold an existing key, or no row is
                // updated.
                this.objCommand.CommandText = "UPDATE ProdutoPersonalizado " +
                    "SET Descricao=@Descricao " +
                    "WHERE Codigo=@Codigo";

                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;

                this.objConn.Open();
                this.objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        public bool Pesquisar(int codigo)
        {
            bool isOk = false;
            
            try
            {
                this.objCommand.CommandText = "SELECT * FROM ProdutoPersonalizado WHERE Codigo=@Codigo";

                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

                this.objConn.Open();
                objReader = this.objCommand.ExecuteReader();

                // When no row matches, the properties keep their old values and the method returns
                // false. Soft-deleted rows are found here too, since there is no DataDelete
                // filter.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    DataInsert = Convert.ToDateTime(objReader["DataInsert"]);

                    isOk = true;
                }

                objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }

            return isOk;
        }

        public void Excluir(int codigo)
        {
            try
            {
                // The new name is built from the Descricao property, not from the codigo argument,
                // so Pesquisar(codigo) should run first for the label to match the row. The
                // prefixed name is passed to Helper.Truncate with a limit of 30.
                String nome = "* Excluído * " + Descricao;
                nome = CALVONO.Common.Helper.Truncate(nome, 30);

                // The row is kept and only marked, with DataDelete set to the server's current
                // time; the list queries that filter on DataDelete then leave it out.
                this.objCommand.CommandText = "UPDATE ProdutoPersonalizado SET Descricao = @Descricao, DataDelete = CURRENT_TIMESTAMP WHERE Codigo=@Codigo";
                
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = nome;
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

                this.objConn.Open();
                this.objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();

            try
            {
                this.objCommand.Parameters.Clear();
                // Rows with DataDelete set are excluded, which hides products removed by Excluir.
                this.objCommand.CommandText = "SELECT * FROM ProdutoPersonalizado WHERE DataDelete IS NULL ORDER BY Descricao";
                this.objAdapter.SelectCommand = this.objCommand;
                this.objAdapter.Fill(dt);
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dt;
        }

        public DataTable ListarTamanhos(int codigo)
        {
            DataTable dt = new DataTable();

            try
            {
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                // Sizes are matched by the product key only; this query applies no delete filter.
                this.objCommand.CommandText = "SELECT * FROM ProdutoTamanho WHERE CodigoProdutoPersonalizado = @Codigo ORDER BY Descricao";
                this.objAdapter.SelectCommand = this.objCommand;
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
