/*
 * Manages rows of the AcessoServidor table, each holding a client text, a creation timestamp and a
 * last-access timestamp, through the inherited shared command and connection. Inserir and
 * AlterarUltimoAcesso let the database fill the timestamps with CURRENT_TIMESTAMP. As a result,
 * the DateTime properties change on the instance only when Pesquisar loads a row. Alterar,
 * Excluir() and AlterarUltimoAcesso all target the row whose key is in Codigo, so that property
 * has to come from Inserir or Pesquisar first. Every error is rethrown as a plain Exception with
 * the provider's exception as InnerException.
 */
using System;
using System.Data;

using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsAcessoServidor : clsConexao
    {
        public clsAcessoServidor(string conexao) : base(conexao) { }
        #region Atributos

        /// <summary>
        /// Primary key. Inserir fills it from RETURNING and Pesquisar fills it from the loaded row;
        /// Alterar, Excluir() and AlterarUltimoAcesso read it.
        /// </summary>
        public int Codigo { get; set; }
        public string Cliente { get; set; }
        public DateTime DataCadastro { get; set; }
        public DateTime UltimoAcesso { get; set; }
        #endregion Atributos

        #region Metodos
        public void Inserir()
        {
            try
            {
                // Only Cliente is bound. Both timestamps take the server's current time, and
                // RETURNING hands the new Codigo back to ExecuteScalar.
                objCommand.CommandText = "INSERT INTO AcessoServidor (Cliente, DataCadastro, UltimoAcesso) VALUES (@Cliente, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Cliente", FbDbType.VarChar).Value = this.Cliente;

                this.objConn.Open();
                this.Codigo = Convert.ToInt32(this.objCommand.ExecuteScalar());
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
        /// Rewrites only Cliente, so both stored timestamps stay as they were. If Codigo matches no
        /// row, nothing changes and no error is raised.
        /// </summary>
        public void Alterar()
        {
            try
            {

                this.objCommand.CommandText = "UPDATE AcessoServidor SET Cliente=@Cliente WHERE Codigo=@Codigo";
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Cliente", FbDbType.VarChar).Value = this.Cliente;
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = this.Codigo;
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
        /// Deletes the row named by this.Codigo; the overload below does the same with a code
        /// passed in.
        /// </summary>
        public void Excluir()
        {
            try
            {

                this.objCommand.CommandText = "DELETE FROM AcessoServidor WHERE Codigo=@Codigo";
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = this.Codigo;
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
        /// Same delete as Excluir(), but the instance's Codigo is neither read nor changed.
        /// </summary>
        public void Excluir(int cod)
        {
            try
            {

                this.objCommand.CommandText = "DELETE FROM AcessoServidor WHERE Codigo=@Codigo";
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = cod;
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
        /// Sets UltimoAcesso to the server's clock for the row in Codigo. The instance's
        /// UltimoAcesso property is not refreshed.
        /// </summary>
        public void AlterarUltimoAcesso()
        {
            try
            {

                this.objCommand.CommandText = "UPDATE AcessoServidor SET UltimoAcesso = CURRENT_TIMESTAMP WHERE Codigo=@Codigo";
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = this.Codigo;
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
        /// Loads the first row returned by an unfiltered, unordered SELECT into the properties and
        /// returns true. On an empty table it returns false and leaves the properties untouched.
        /// When the table has several rows, the database decides which one comes first.
        /// </summary>
        public bool Pesquisar()
        {
            bool achou = false;

            try
            {

                this.objCommand.CommandText = "SELECT * FROM AcessoServidor";
                this.objCommand.Parameters.Clear();

                this.objConn.Open();

                this.objReader = this.objCommand.ExecuteReader();

                if (this.objReader.Read())
                {
                    this.Codigo = Convert.ToInt32(objReader["Codigo"]);
                    // A NULL Cliente becomes an empty string through DBNull.ToString. A NULL key
                    // or timestamp makes Convert throw, and that surfaces through the catch.
                    this.Cliente = objReader["Cliente"].ToString();
                    this.DataCadastro = Convert.ToDateTime(objReader["DataCadastro"]);
                    this.UltimoAcesso = Convert.ToDateTime(objReader["UltimoAcesso"]);

                    achou = true;
                }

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

            return achou;
        }

        /// <summary>
        /// Returns every row and column of AcessoServidor. Fill opens and closes the connection
        /// itself when it finds it closed.
        /// </summary>
        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();

            try
            {
                this.objCommand.Parameters.Clear();
                this.objCommand.CommandText = "SELECT * FROM AcessoServidor";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }

            return dt;
        }
        #endregion Metodos
    }
}
