/*
 * Reads and writes rows of the Acesso table, each pairing a user code with a permission code. It
 * works through the command, connection and adapter inherited from clsConexao. Each method sets
 * CommandText, clears and rebinds Parameters, then runs that one shared command, so a single
 * instance must not run two methods at once. Inserir stores the generated Codigo back on the
 * instance. VerificarPermissao looks up one user and permission pair and returns its code, or 0
 * when there is none.
 */
#region using

using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;

using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Consumer.Data.Enumeradores;

#endregion using

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsAcesso : CALVONO.Consumer.Data.DbClient.clsConexao
    {
        #region Construtores

        /// <summary>
        /// Passes the connection string unchanged to the base constructor, which supplies objConn,
        /// objCommand, objAdapter and objReader.
        /// </summary>
        public clsAcesso(string conexao)
            : base(conexao)
        {
        }

        #endregion Construtores

        #region Atributos

        /// <summary>
        /// Codigo is set by Inserir from the RETURNING value. Usuario and Permissao must be
        /// assigned before Inserir because they are bound as its parameters.
        /// </summary>
        public int Codigo { get; set; }
        public int Usuario { get; set; }
        public int Permissao { get; set; }


        #endregion Atributos

        #region Metodos

        public void Inserir()
        {
            try
            {
                // Firebird's RETURNING clause makes the insert yield the generated Codigo as a
                // single value, which ExecuteScalar then reads.
                this.objCommand.CommandText = "insert into Acesso" +
                                 " (Usuario, Permissao)" +
                                 " values (@Usuario, @Permissao)" +
                                 " returning Codigo";

                // Clearing is needed because the command object is shared, and parameters bound by
                // an earlier call would otherwise stay attached.
                this.objCommand.Parameters.Clear();

                this.objCommand.Parameters.Add("@Usuario", FbDbType.Integer).Value = Usuario;

                this.objCommand.Parameters.Add("@Permissao", FbDbType.Integer).Value = Permissao;

                this.objConn.Open();
                this.Codigo = Convert.ToInt32(this.objCommand.ExecuteScalar());
            }
            catch (Exception erro)
            {
                // Rethrows as a plain Exception with the same message and the provider's exception
                // as InnerException, so callers must look at InnerException for the original type.
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                // Runs on success and on failure, so the connection is released even when
                // ExecuteScalar throws.
                this.objConn.Close();
            }
        }

        /// <summary>
        /// Deletes by the code passed in, not by this.Codigo. A code that matches no row deletes
        /// nothing and raises no error.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                this.objCommand.CommandText = "delete from Acesso where Codigo = @Codigo";

                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                
                this.objConn.Open();

                this.objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        /// <summary>
        /// Returns one row per access of the given user, with the permission's Recurso joined in.
        /// Rows are sorted by the permission's Descricao, which is not itself in the result. A user
        /// with no accesses gives an empty table.
        /// </summary>
        public DataTable ListarTodos(int usuario)
        {
            DataTable dt = new DataTable();

            try
            {
                this.objCommand.Parameters.Clear();

                this.objCommand.CommandText =
                    "select\r\n" +
                    "a.Codigo, a.Usuario,\r\n" +
                    "a.Permissao, p.Recurso\r\n" +
                    "from Acesso a\r\n" +
                    "inner join Permissao p on p.Codigo = a.Permissao\r\n" +
                    "where \r\n" +
                    "Usuario = @Usuario\r\n" +
                    "ORDER BY p.Descricao";

                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Usuario", FbDbType.Integer).Value = usuario;

                // Fill opens the connection when it is closed and closes it again afterwards,
                // which is why this method has no Open and no finally Close.
                this.objAdapter.SelectCommand = this.objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            return dt;
        }

        /// <summary>
        /// Casts the enum to its underlying int and delegates, so both overloads run the same
        /// query.
        /// </summary>
        public int VerificarPermissao(int usuario, Permissoes permissao)
        {
            int codigo = (int)permissao;
            return this.VerificarPermissao(usuario, codigo);
        }

        /// <summary>
        /// Returns the Codigo of the first vwAcesso row that matches both user and permission. When
        /// no row matches, codigo keeps its initial 0 and that is returned.
        /// </summary>
        public int VerificarPermissao(int usuario, int permissao)
        {
            int codigo = 0;

            try
            {
                this.objCommand.CommandText =
                    "select Codigo from vwAcesso where " +
                    "  Usuario = @Usuario and " +
                    "  Permissao = @Permissao ";

                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Usuario", FbDbType.Integer).Value = usuario;
                this.objCommand.Parameters.Add("@Permissao", FbDbType.Integer).Value = permissao;

                this.objConn.Open();

                this.objReader = this.objCommand.ExecuteReader();

                if (this.objReader.Read())
                {
                    codigo = Convert.ToInt32(this.objReader["Codigo"]);
                }

                // The reader is closed before the finally closes the connection.
                this.objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                this.objConn.Close();
            }

            return codigo;
        }

        #endregion Metodos
    }
}
