/*
 * Keeps the FormasPagamento table in step with the Codigo, Descricao and Ativo properties: Inserir
 * and Alterar send them and Pesquisar fills them from one row. Excluir removes a row by code, and
 * ListarTodos returns the whole table without touching the properties. Each method clears and
 * reuses the inherited command, and rethrows any failure as a plain Exception that wraps the
 * original.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsFormasPagamento : clsConexao
    {
        public clsFormasPagamento(string conexao) : base(conexao) { }


        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public short Ativo { get; set; }

        public void Inserir()
        {
            try
            {
                // Only Descricao is written here, so Ativo is never sent on insert. Only Alterar
                // sets it.
                objCommand.CommandText = "INSERT INTO FormasPagamento (Descricao) VALUES (@Descricao) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());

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

        public void Alterar()
        {
            try
            {
                // Joined, the pieces give "UPDATE FormasPagamento SET   Descricao = @Descricao,
                // Ativo = @Ativo WHERE Codigo=@Codigo". The leading spaces keep the words apart.
                objCommand.CommandText = "UPDATE FormasPagamento SET";
                objCommand.CommandText += "   Descricao = @Descricao,";
                objCommand.CommandText += "   Ativo = @Ativo";
                objCommand.CommandText += " WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Ativo", FbDbType.SmallInt).Value = Ativo;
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
            bool result = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM FormasPagamento WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                this.objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    // Convert.ToInt16 throws if Ativo is null in the row, and the catch below
                    // turns that into a plain Exception.
                    Ativo = Convert.ToInt16(objReader["Ativo"]);
                    result = true;
                }
                this.objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
            return result;
        }

        public void Excluir(int codigo)
        {
            try
            {
                // Removes the row outright. It does not mark it with a DataDelete value of the
                // kind the Etiquetas and Fornecedores lists filter on.
                objCommand.CommandText = "DELETE FROM FormasPagamento WHERE Codigo=@Codigo";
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

        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                // Inactive rows are included, since nothing filters on Ativo. Fill opens and
                // closes the connection itself.
                objCommand.CommandText = "SELECT * FROM FormasPagamento ORDER BY Codigo";
                this.objAdapter.SelectCommand = objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }

    }
}
