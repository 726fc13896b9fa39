/*
 * Manages the Complementos table, where each row is a description with a decimal Valor, and its
 * link table EtiquetasComplementos, which pairs a complemento code with an etiqueta code. The
 * properties carry one record into Inserir and Alterar and out of Pesquisar. The link methods take
 * codes as arguments and leave the properties alone. Excluir removes the row physically instead of
 * marking it. Write methods open and close the inherited connection around the shared command, and
 * list methods leave the connection to the adapter.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsComplementos : clsConexao
    {
        public clsComplementos(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }

        /// <summary>
        /// Codigo comes back from the RETURNING clause, overwriting whatever the property held
        /// before the call.
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = @"INSERT INTO Complementos (Descricao, Valor)
                                           VALUES (@Descricao, @Valor) RETURNING Codigo";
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
                objCommand.CommandText = @"UPDATE Complementos SET Descricao=@Descricao, Valor=@Valor WHERE Codigo=@Codigo";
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
        /// <summary>
        /// Valor is a non-nullable decimal, so the column must hold a value: Convert.ToDecimal
        /// throws on DBNull, and the caller receives that as the wrapped exception. On a miss the
        /// method returns false and the properties are unchanged.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool encontrou = false;
            try
            {
                objCommand.CommandText = @"SELECT * FROM Complementos WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    Valor = Convert.ToDecimal(objReader["Valor"]);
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
        /// Physically deletes one row. It does not touch EtiquetasComplementos, so the links for
        /// this code are removed only by calling ExcluirEtiquetasComplemento.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                objCommand.CommandText = @"DELETE FROM Complementos WHERE Codigo=@Codigo";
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
        /// Returns all rows ordered by Descricao. No deletion filter is needed because deletes here
        /// are physical.
        /// </summary>
        public DataTable ListarTodos()
        {
            DataTable tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT * FROM Complementos ORDER BY Descricao";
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
        /// The parameter is added before CommandText, and the order does not matter because nothing
        /// runs until Fill, which also opens and closes the connection.
        /// </summary>
        public DataTable ListarEtiquetasComplementos(int codigoComplemento)
        {
            DataTable tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoComplemento", FbDbType.Integer).Value = codigoComplemento;
                objCommand.CommandText = @"SELECT * FROM EtiquetasComplementos 
                                WHERE CodigoComplemento=@CodigoComplemento";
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
        /// Removes every link of one complemento. Combined with one InserirEtiquetaComplemento call
        /// per etiqueta, this replaces the whole set: for example, links {1,2} become {2,7} by
        /// deleting both and then inserting 2 and 7.
        /// </summary>
        public void ExcluirEtiquetasComplemento(int codigoComplemento)
        {
            try
            {
                objCommand.CommandText = @"DELETE FROM EtiquetasComplementos WHERE CodigoComplemento=@CodigoComplemento";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoComplemento", FbDbType.Integer).Value = codigoComplemento;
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
        /// The arguments come complemento first, but the statement lists CodigoEtiqueta first and
        /// binds each value by parameter name, so swapping the two int arguments at a call site
        /// would link the wrong codes without any error.
        /// </summary>
        public void InserirEtiquetaComplemento(int codigoComplemento, int codigoEtiqueta)
        {
            try
            {
                objCommand.CommandText = @"INSERT INTO EtiquetasComplementos (CodigoEtiqueta, CodigoComplemento)
                                        VALUES (@CodigoEtiqueta, @CodigoComplemento)";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoEtiqueta", FbDbType.Integer).Value = codigoEtiqueta;
                objCommand.Parameters.Add("@CodigoComplemento", FbDbType.Integer).Value = codigoComplemento;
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
