/*
 * Manages observation texts in Observacoes and their links to labels in EtiquetasObservacoes.
 * Inserir, Alterar and Pesquisar exchange data through the Codigo and Descricao properties. The
 * other methods take codes as parameters. Every write opens and closes the shared connection, and
 * the listings rely on the adapter's Fill.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsObservacoes : clsConexao
    {
        public clsObservacoes(string conexao) : base(conexao) { }

        /// <summary>
        /// After Inserir it holds the generated key; after a successful Pesquisar it holds the
        /// found code.
        /// </summary>
        public int Codigo { get; set; }
        public string Descricao { get; set; }        

        /// <summary>
        /// Incluir um novo observação
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = "INSERT INTO Observacoes (Descricao) " +
                                                 "VALUES (@Descricao)" +
                                                 " RETURNING Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;                

                objConn.Open();
                // RETURNING Codigo makes ExecuteScalar yield the new key, so Codigo is ready for
                // linking labels right after the insert.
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

        /// <summary>
        /// Alterar as informações de um observação
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText =
                    "UPDATE Observacoes SET Descricao=@Descricao WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;                
                // The row to update is chosen by the Codigo property; a code with no row updates
                // nothing and raises no error.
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
        /// Pesquisar as informações de um observação a partir de um código 
        /// </summary>
        public bool Pesquisar(int codigo)
        {            
            bool retorno = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM Observacoes WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                
                objConn.Open();
                objReader = objCommand.ExecuteReader();

                // Only the first row is read. When none matches, Codigo and Descricao keep their
                // previous values and false is returned.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();                    
                    retorno = true;
                }

                // The reader is closed before the finally closes the connection. If Read throws,
                // only the connection close in finally runs.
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
        /// Excluir uma observação
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                objCommand.CommandText = "DELETE FROM Observacoes WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                
                objConn.Open();
                // Removes only the observation row; any links in EtiquetasObservacoes are removed
                // separately by ExcluirEtiquetasObservacao.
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
        /// Listar todos os observação cadastrados.
        /// </summary> 
        /// <returns>DataTable</returns>
        public DataTable ListarTodos()
        {
            var dtTabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                // All observations are returned alphabetically by Descricao.
                objCommand.CommandText = "SELECT * FROM Observacoes ORDER BY Descricao";
                objAdapter.SelectCommand = objCommand;

                objAdapter.Fill(dtTabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }

        public DataTable ListarEtiquetasObservacoes(int codigoObservacao)
        {
            var dtTabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoObservacao", FbDbType.Integer).Value = codigoObservacao;
                // Returns every link row for one observation; an unknown code yields an empty
                // table.
                objCommand.CommandText = "SELECT * FROM EtiquetasObservacoes WHERE CodigoObservacao=@CodigoObservacao";
                objAdapter.SelectCommand = objCommand;

                objAdapter.Fill(dtTabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }

        public void ExcluirEtiquetasObservacao(int codigoObservacao)
        {
            try
            {
                // Deletes every label link of the observation at once; there is no way here to
                // remove a single link.
                objCommand.CommandText = "DELETE FROM EtiquetasObservacoes WHERE CodigoObservacao=@CodigoObservacao";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoObservacao", FbDbType.Integer).Value = codigoObservacao;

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

        public void InserirEtiquetaObservacao(int codigoObservacao, int codigoEtiqueta)
        {
            try
            {
                // Adds one link per call, so several labels need several calls.
                objCommand.CommandText = "INSERT INTO EtiquetasObservacoes (CodigoEtiqueta, CodigoObservacao) " +
                                                 "VALUES (@CodigoEtiqueta, @CodigoObservacao)";

                objCommand.Parameters.Clear();
                
                objCommand.Parameters.Add("@CodigoEtiqueta", FbDbType.Integer).Value = codigoEtiqueta;
                objCommand.Parameters.Add("@CodigoObservacao", FbDbType.Integer).Value = codigoObservacao;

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
