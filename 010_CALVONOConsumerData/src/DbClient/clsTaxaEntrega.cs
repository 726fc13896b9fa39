/*
 * Reads and writes delivery-fee rows in the TaxaEntrega table, using the properties of the
 * instance as the current record. Pesquisar copies a row into them, and Inserir and Alterar write
 * them back. Every method reuses the command and connection inherited from clsConexao, so it
 * clears the parameters and sets CommandText again before running. The connection is closed in
 * finally blocks, and errors are rethrown with the same message and the original as the inner
 * exception.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient;

public class clsTaxaEntrega : clsConexao
{
    public clsTaxaEntrega(string conexao) : base(conexao)
    {
    }

    public int Codigo { get; set; }
    public string Descricao { get; set; }
    public decimal Valor { get; set; }
    public string Descontinuado { get; set; }

    public void Inserir()
    {
        try
        {
            // Descontinuado is always written as 'N' here, whatever the property holds. RETURNING
            // hands back the generated Codigo through ExecuteScalar.
            objCommand.CommandText = "INSERT INTO TaxaEntrega (Descricao, Valor, Descontinuado) VALUES (@Descricao, @Valor, 'N') RETURNING Codigo";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
            objCommand.Parameters.Add("@Valor", FbDbType.Decimal).Value = Valor;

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
            // Descontinuado is left out of the update, so Alterar cannot mark a rate as
            // discontinued or restore one.
            objCommand.CommandText = "UPDATE TaxaEntrega SET Descricao=@Descricao, Valor=@Valor WHERE Codigo=@Codigo";
            objCommand.Parameters.Clear();

            objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
            objCommand.Parameters.Add("@Valor", FbDbType.Decimal).Value = Valor;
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
            objCommand.CommandText = "SELECT * FROM TaxaEntrega WHERE Codigo=@Codigo";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

            objConn.Open();
            objReader = objCommand.ExecuteReader();
            // If no row matches, the method returns false and leaves the properties as they were.
            if (objReader.Read())
            {
                Codigo = Convert.ToInt32(objReader["Codigo"]);
                Descricao = objReader["Descricao"].ToString();
                Valor = Convert.ToDecimal(objReader["Valor"]);
                Descontinuado = objReader["Descontinuado"].ToString();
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
            // Performs a soft delete: the row stays in the table but is marked 'S' and gets a
            // prefix on its description. ListarTodos hides it, but Pesquisar still finds it. Each
            // repeated call adds the prefix again.
            objCommand.CommandText = "UPDATE TaxaEntrega SET Descricao = '* Excluído * ' || Descricao, Descontinuado = 'S' WHERE Codigo=@Codigo";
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
            objCommand.CommandText = "SELECT * FROM TaxaEntrega WHERE Descontinuado = 'N' ORDER BY Codigo";
            objAdapter.SelectCommand = objCommand;
            // Fill opens and closes the connection by itself when it is closed, so no explicit
            // Open is needed here.
            objAdapter.Fill(dt);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
        return dt;
    }

}
