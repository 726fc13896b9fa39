/*
 * Maintains the ClienteOrigem lookup table, one code and one description per row, held in the two
 * properties that Inserir and Alterar send and Pesquisar fills. Deletion is logical: Excluir only
 * marks a row, and ListarTodos hides the marked rows. Each method clears the parameters of the
 * shared inherited command and then runs it on the inherited connection.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsClienteOrigem : clsConexao
    {
        public clsClienteOrigem(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// The database generates Codigo. RETURNING hands it back through ExecuteScalar, and it is
        /// stored on the instance.
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = @"INSERT INTO ClienteOrigem (Descricao) VALUES (@Descricao) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // The provider exception is wrapped with its own message as InnerException, and
                // finally closes the connection whether or not the insert succeeded.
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
                objCommand.CommandText = @"UPDATE ClienteOrigem SET Descricao=@Descricao WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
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
        /// <summary>
        /// There is no DataDelete filter here, so a logically deleted row is still found, with its
        /// prefixed description. On a miss the method returns false and the properties stay
        /// unchanged.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool encontrou = false;
            try
            {
                objCommand.CommandText = @"SELECT * FROM ClienteOrigem WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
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
        /// Soft delete: the row stays, its description gets a marker prefix, and DataDelete gets
        /// the server's current date. For example, 'Loja' becomes '* Excluído * Loja'. Running it
        /// twice on one code adds the prefix again and resets the date.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                objCommand.CommandText = @"UPDATE ClienteOrigem 
                                SET Descricao = '* Excluído * ' || Descricao, 
                                    DataDelete = CURRENT_DATE
                                WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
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
        /// <summary>
        /// Returns only rows whose DataDelete is null, ordered by Codigo. Fill opens and closes the
        /// connection on its own.
        /// </summary>
        public DataTable ListarTodos()
        {
            DataTable tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT * FROM ClienteOrigem WHERE DataDelete IS NULL ORDER BY Codigo";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return tabela;
        }
    }
}
