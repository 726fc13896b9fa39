/*
 * Manages login accounts in the Usuarios table, writing to the table and reading through the
 * vwUsuarios view, which also supplies Nome. The properties of the instance hold one user: the
 * Pesquisar variants load them and Inserir and Alterar write them. Passwords pass through
 * SenhaUtils, so Senha holds plain text in memory and Base64 ciphertext in the database. Alterar
 * and Excluir refuse changes that would leave no other active administrator. The list methods
 * return DataTables without the password column, including staff contacts joined with their
 * optional user account.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient;

public class clsUsuarios : clsConexao
{
    public clsUsuarios(string conexao) : base(conexao)
    {
    }

    //Propriedade para guardar o Código do usuário
    public int Codigo { get; set; }
    /// <summary>
    /// Refers to Contatos.Codigo, as the joins in the staff lists show.
    /// </summary>
    public int CodigoContato { get; set; }
    public string Tipo { get; set; }
    public string Login { get; set; }
    public string Senha { get; set; }
    public string Nome { get; set; }
    /// <summary>
    /// Compared against 'S' and 'N' in the queries.
    /// </summary>
    public string Ativo { get; set; }

    public void Inserir()
    {
        try
        {
            // Encryption runs before anything touches the database, so a null Senha fails before
            // any SQL is sent.
            string senhaCript = SenhaUtils.Encriptar(Senha);

            objCommand.CommandText = "INSERT INTO Usuarios (CodigoContato, Tipo, Login, Senha, Ativo) VALUES (@CodigoContato, @Tipo, @Login, @Senha, @Ativo) RETURNING Codigo";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@CodigoContato", FbDbType.Integer).Value = CodigoContato;
            objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = Tipo;
            objCommand.Parameters.Add("@Login", FbDbType.VarChar).Value = Login;
            objCommand.Parameters.Add("@Senha", FbDbType.VarChar).Value = senhaCript;
            objCommand.Parameters.Add("@Ativo", FbDbType.Char).Value = Ativo;

            objConn.Open();
            // RETURNING gives the generated key, which ExecuteScalar returns and which is stored
            // back into Codigo.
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
            // The connection is opened first so that the count query and the update run on the
            // same open connection.
            objConn.Open();

            //garantir que exista mais um usuário com permissão de Administrador para concluir a alteração
            if (this.Tipo == "Atendente" || this.Ativo == "N")
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
                objCommand.CommandText = "SELECT COUNT(*) FROM Usuarios WHERE Tipo='Administrador' AND Codigo<>@Codigo AND Ativo='S'";
                // This exception is caught by the catch below and rethrown with the same message.
                if (Convert.ToInt32(objCommand.ExecuteScalar()) == 0) throw new Exception("Não é possível realizar esta alteração para este usuário. Cadastro outro usuário com permissão de administrador para prosseguir.");
            }

            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = Tipo;
            // The password is encrypted again on every update, so Senha must be plain text, as
            // Pesquisar leaves it, and not the stored ciphertext.
            objCommand.Parameters.Add("@Senha", FbDbType.VarChar).Value = SenhaUtils.Encriptar(Senha);
            objCommand.Parameters.Add("@Ativo", FbDbType.Char).Value = Ativo;
            objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;

            // Login and CodigoContato are not part of the update.
            objCommand.CommandText = "UPDATE Usuarios SET Tipo=@Tipo, Senha=@Senha, Ativo=@Ativo WHERE Codigo=@Codigo";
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
            objCommand.CommandText = "SELECT * FROM vwUsuarios WHERE Codigo=@Codigo";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

            objConn.Open();
            objReader = objCommand.ExecuteReader();
            // Only the first row is read. With no match the method returns false and the
            // properties keep their old values.
            if (objReader.Read())
            {
                Codigo = Convert.ToInt32(objReader["Codigo"]);
                CodigoContato = Convert.ToInt32(objReader["CodigoContato"]);
                Tipo = objReader["Tipo"].ToString();
                Login = objReader["Login"].ToString();
                // A stored value that is not valid Base64 or that does not decrypt with the key
                // makes the whole lookup throw.
                Senha = SenhaUtils.Desencriptar(objReader["Senha"].ToString());
                Ativo = objReader["Ativo"].ToString();
                Nome = objReader["Nome"].ToString();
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

    /// <summary>
    /// Loads the user linked to a contact. If several users share that contact, only the first row
    /// returned is used.
    /// </summary>
    public bool PesquisarPorContato(int codContato)
    {
        bool retorno = false;
        try
        {
            objCommand.CommandText = "SELECT * FROM vwUsuarios WHERE CodigoContato=@CodigoContato";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@CodigoContato", FbDbType.Integer).Value = codContato;

            objConn.Open();
            objReader = objCommand.ExecuteReader();
            if (objReader.Read())
            {
                Codigo = Convert.ToInt32(objReader["Codigo"]);
                CodigoContato = Convert.ToInt32(objReader["CodigoContato"]);
                Tipo = objReader["Tipo"].ToString();
                Login = objReader["Login"].ToString();
                Senha = SenhaUtils.Desencriptar(objReader["Senha"].ToString());
                Ativo = objReader["Ativo"].ToString();
                Nome = objReader["Nome"].ToString();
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

    public bool Pesquisar(string login)
    {
        bool retorno = false;
        try
        {
            // Both sides are lowered, so "Admin" and "admin" find the same user. A null login
            // throws at ToLower.
            objCommand.CommandText = "SELECT * FROM vwUsuarios WHERE lower(Login)=@Login";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Login", FbDbType.VarChar).Value = login.ToLower();


            objConn.Open();
            objReader = objCommand.ExecuteReader();
            if (objReader.Read())
            {
                Codigo = Convert.ToInt32(objReader["Codigo"]);
                CodigoContato = Convert.ToInt32(objReader["CodigoContato"]);
                Tipo = objReader["Tipo"].ToString();
                Login = objReader["Login"].ToString();
                Senha = SenhaUtils.Desencriptar(objReader["Senha"].ToString());
                Ativo = objReader["Ativo"].ToString();
                Nome = objReader["Nome"].ToString();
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

    /// <summary>
    /// Performs a hard delete, unlike the soft delete on delivery fees.
    /// </summary>
    public void Excluir(int codigo)
    {
        try
        {
            //garantir que exista mais um usuário com permissão de Administrador
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
            objCommand.CommandText = "SELECT COUNT(*) FROM Usuarios WHERE Tipo='Administrador' AND Codigo<>@Codigo AND Ativo='S'";
            objConn.Open();
            if (Convert.ToInt32(objCommand.ExecuteScalar()) == 0)
                throw new Exception("Não é possível excluir esse usuário. Cadastro outro usuário com permissão de administrador para prosseguir.");

            // The @Codigo parameter added for the count query is kept and reused by the DELETE.
            objCommand.CommandText = "DELETE FROM Usuarios WHERE Codigo=@Codigo";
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

    public DataTable ListarTodos(string tipo)
    {
        DataTable dt = new DataTable();
        try
        {
            string tabela = "";
            objCommand.Parameters.Clear();
            // Senha is not selected, so these lists never carry passwords.
            objCommand.CommandText = "SELECT " + tabela + "Codigo, CodigoContato, Tipo, Login, Ativo, Nome FROM vwUsuarios ";
            // An empty tipo lists every type. A null tipo also adds the filter, and because
            // comparing with NULL matches nothing, it returns no rows.
            if (tipo != "")
            {
                objCommand.CommandText = objCommand.CommandText + "WHERE Tipo=@tipo ";
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = tipo;
            }
            objCommand.CommandText = objCommand.CommandText + " ORDER BY Tipo, Nome";
            objAdapter.SelectCommand = objCommand;
            objAdapter.Fill(dt);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
        return dt;
    }

    public DataTable ListarTodosLogin(string tipo)
    {
        DataTable dt = new DataTable();
        try
        {
            objCommand.Parameters.Clear();
            // Lists only active users, sorted by login.
            objCommand.CommandText = "SELECT Codigo, Nome, CodigoContato, Tipo, Login, Ativo, Nome FROM vwUsuarios WHERE Ativo='S' ";
            if (tipo != "")
            {
                objCommand.CommandText = objCommand.CommandText + " AND Tipo=@tipo ";
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = tipo;
            }
            objCommand.CommandText = objCommand.CommandText + " ORDER BY Login";
            objAdapter.SelectCommand = objCommand;
            objAdapter.Fill(dt);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
        return dt;
    }

    public DataTable ListarPorContato(int codContato)
    {
        DataTable dt = new DataTable();
        try
        {
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@CodigoContato", FbDbType.Integer).Value = codContato;
            // Returns every user of the contact, active or not, unlike PesquisarPorContato, which
            // loads only one.
            objCommand.CommandText = "SELECT Codigo, CodigoContato, Tipo, Login, Ativo, Nome FROM vwUsuarios WHERE CodigoContato=@CodigoContato";
            objAdapter.SelectCommand = objCommand;
            objAdapter.Fill(dt);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
        return dt;
    }

    public DataTable ListarColaboradores(bool somenteAtivos)
    {
        DataTable dt = new DataTable();
        try
        {
            string instSelect = "";
            objCommand.Parameters.Clear();
            // The LEFT JOIN keeps staff contacts (Tipo 'AA', not deleted) that have no user. For
            // those rows COALESCE sets CodigoUsuario to 0 and the other user columns are null.
            objCommand.CommandText = "SELECT " + instSelect + "Contatos.Codigo, Contatos.Nome, Contatos.FonePrincipal, " +
            "Contatos.Email, Contatos.ComissaoColaborador,  COALESCE(Usuarios.Codigo, 0) AS CodigoUsuario, Usuarios.Tipo TipoUsuario," +
            " Usuarios.Login, Usuarios.Ativo "
                    + " FROM Contatos"
                    + " LEFT JOIN Usuarios ON Contatos.Codigo = Usuarios.CodigoContato"
                    + " WHERE Contatos.Tipo = 'AA' "
                    + " AND Contatos.DataDelete IS NULL ";
            if (somenteAtivos)
            {
                // Because this filter is in WHERE, contacts with no user have a null Ativo and are
                // dropped when somenteAtivos is true.
                objCommand.CommandText += " AND Usuarios.Ativo = 'S'";
            }
            // Sorting Ativo descending puts 'S' before 'N'.
            objCommand.CommandText += " ORDER BY Usuarios.Ativo DESC, Usuarios.Tipo, Contatos.Nome";
            objAdapter.SelectCommand = objCommand;
            objAdapter.Fill(dt);

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
        return dt;
    }

    public DataTable ListarUsarios_Atendentes(bool somenteAtivos, int? codigoFuncao = null)
    {
        DataTable dt = new DataTable();
        try
        {
            objCommand.Parameters.Clear();
            string instSelect = "SELECT Contatos.Codigo, Contatos.Nome, Contatos.FonePrincipal, " +
            "Contatos.Email, Contatos.ComissaoColaborador,  COALESCE(Usuarios.Codigo, 0) AS CodigoUsuario, Usuarios.Tipo TipoUsuario," +
            " Usuarios.Login, Usuarios.Ativo "
                    + " FROM Contatos"
                    + " LEFT JOIN Usuarios ON Contatos.Codigo = Usuarios.CodigoContato ";
            if (codigoFuncao != null)
            {
                // The function filter is an inner join, so contacts without that function are
                // dropped.
                instSelect += " INNER JOIN ContatoFuncao ON Contatos.Codigo = ContatoFuncao.CodigoContato AND ContatoFuncao.CodigoFuncao = @CodigoFuncao ";
                objCommand.Parameters.Add("@CodigoFuncao", FbDbType.Integer).Value = codigoFuncao.Value;
            }
            // WHERE is appended only after the optional join, because a join clause cannot follow
            // WHERE.
            instSelect += "WHERE Contatos.Tipo = 'AA' AND Contatos.DataDelete IS NULL ";

            if (somenteAtivos)
            {
                // Unlike ListarColaboradores, contacts with no user account are kept when only
                // active users are requested.
                instSelect += " AND (Usuarios.Ativo = 'S' OR Usuarios.Codigo IS NULL) ";
            }
            instSelect += " ORDER BY Usuarios.Ativo DESC, Usuarios.Tipo, Contatos.Nome";
            objCommand.CommandText = instSelect;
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
