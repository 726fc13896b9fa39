/*
 * Maps one row of the ContasPagar table onto the public properties and moves it to and from a
 * Firebird database, using the command, connection, reader and adapter inherited from clsConexao.
 * Inserir, Alterar and Pesquisar read or write the whole set of properties. MarcarComoPaga and
 * Excluir take their inputs as arguments, and ListarTodos returns a DataTable, so these three
 * leave the properties alone. Every method rewrites the shared command's text and parameters
 * before use, but Alterar relies on Codigo already holding a key, normally set by Inserir or
 * Pesquisar. Database failures reach callers wrapped in a plain Exception.
 */
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// Gerencia operações de banco de dados para contas a pagar.
    /// </summary>
    public class clsContasPagar : clsConexao
    {
        /// <summary>
        /// Propriedades públicas da classe
        /// </summary>
        public int Codigo { get; set; }
        /// <summary>
        /// Pesquisar reads this with Convert.ToInt32, so a null column throws there, unlike the
        /// nullable int? keys that follow.
        /// </summary>
        public int CodigoCategoriaContas { get; set; }
        /// <summary>
        /// Nullable properties mirror columns that Pesquisar reads through the base ReaderToNull
        /// helpers; Inserir and Alterar hand them to the parameters as they are, null included.
        /// </summary>
        public int? CodigoFornecedor { get; set; }
        public int? CodigoContaBancaria { get; set; }
        public string Descricao { get; set; }
        public int Parcela { get; set; }
        public int TotalParcelas { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal Valor { get; set; }
        /// <summary>
        /// DataPagamento, Descontos, JurosMulta and ValorPago are the payment fields;
        /// MarcarComoPaga writes these columns directly without touching these properties.
        /// </summary>
        public DateTime? DataPagamento { get; set; }
        public decimal? Descontos { get; set; }
        public decimal? JurosMulta { get; set; }
        public decimal? ValorPago { get; set; }
        public string Competencia { get; set; }
        public int? CodigoReferencia { get; set; }
        public string Observacao { get; set; }
        /// <summary>
        /// Neither Inserir nor Alterar sends this value: the insert stamps the column with
        /// current_timestamp, and only Pesquisar fills the property back, so after Inserir it keeps
        /// whatever value it had before.
        /// </summary>
        public DateTime DataCadastro { get; set; }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="conexao">
        /// Indica a string de conexão com o banco de dados.
        /// </param>
        public clsContasPagar(string conexao) : base(conexao) { }

        /// <summary>
        /// Insere uma nova conta a pagar no banco de dados
        /// </summary>
        /// <throws>
        /// Throws caso ocorra alguma falha durante a operação.
        /// </throws>
        public void Inserir()
        {
            try
            {
                // Monta a string de inserção no banco.
                objCommand.CommandText = "INSERT INTO ContasPagar (CodigoCategoriaContas, CodigoFornecedor, CodigoContaBancaria, Descricao, Parcela, TotalParcelas, DataVencimento, Valor, DataPagamento, Descontos, JurosMulta, ValorPago, Competencia, CodigoReferencia, Observacao, DataCadastro) VALUES (@CodigoCategoriaContas, @CodigoFornecedor, @CodigoContaBancaria, @Descricao, @Parcela, @TotalParcelas, @DataVencimento, @Valor, @DataPagamento, @Descontos, @JurosMulta, @ValorPago, @Competencia, @CodigoReferencia, @Observacao, current_timestamp) RETURNING Codigo";

                // Parameters are cleared first because objCommand is shared by every method and
                // would otherwise still carry the previous call's parameters.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCategoriaContas", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoCategoriaContas;
                // A null nullable property is assigned to Value as null; no conversion to DBNull
                // happens in this class.
                objCommand.Parameters.Add("@CodigoFornecedor", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoFornecedor;
                objCommand.Parameters.Add("@CodigoContaBancaria", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContaBancaria;
                objCommand.Parameters.Add("@Descricao", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Parcela", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = Parcela;
                objCommand.Parameters.Add("@TotalParcelas", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = TotalParcelas;
                objCommand.Parameters.Add("@DataVencimento", FirebirdSql.Data.FirebirdClient.FbDbType.Date).Value = DataVencimento;
                objCommand.Parameters.Add("@Valor", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = Valor;
                objCommand.Parameters.Add("@DataPagamento", FirebirdSql.Data.FirebirdClient.FbDbType.Date).Value = DataPagamento;
                objCommand.Parameters.Add("@Descontos", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = Descontos;
                objCommand.Parameters.Add("@JurosMulta", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = JurosMulta;
                objCommand.Parameters.Add("@ValorPago", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = ValorPago;
                objCommand.Parameters.Add("@Competencia", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Competencia;
                objCommand.Parameters.Add("@CodigoReferencia", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoReferencia;
                objCommand.Parameters.Add("@Observacao", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Observacao;

                // Abre a conexão e executa o comando.
                objConn.Open();
                // The RETURNING clause makes the insert yield the generated key as a single value,
                // which becomes Codigo so that a following Alterar targets this row;
                // Convert.ToInt32 turns a null result into 0.
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // Callers see a plain Exception with the same message; the original provider
                // exception and its type survive only as InnerException.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // Runs on success and on failure, so the shared connection is closed before the
                // next method calls Open on it, which would throw if it were still open.
                objConn.Close();
            }
        }

        /// <summary>
        /// Altera uma conta a pagar no banco de dados.
        /// </summary>
        /// <throws>
        /// Throws caso ocorra alguma falha durante a operação.
        /// </throws>
        public void Alterar()
        {
            try
            {
                // Rewrites every column except Codigo and DataCadastro in the row whose key equals
                // the current Codigo; if no row matches, nothing changes and, because the affected
                // count is ignored, no error is raised.
                objCommand.CommandText = "UPDATE ContasPagar SET CodigoCategoriaContas=@CodigoCategoriaContas, CodigoFornecedor=@CodigoFornecedor, CodigoContaBancaria=@CodigoContaBancaria, Descricao=@Descricao, Parcela=@Parcela, TotalParcelas=@TotalParcelas, DataVencimento=@DataVencimento, Valor=@Valor, DataPagamento=@DataPagamento, Descontos=@Descontos, JurosMulta=@JurosMulta, ValorPago=@ValorPago, Competencia=@Competencia, CodigoReferencia=@CodigoReferencia, Observacao=@Observacao WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCategoriaContas", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoCategoriaContas;
                objCommand.Parameters.Add("@CodigoFornecedor", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoFornecedor;
                objCommand.Parameters.Add("@CodigoContaBancaria", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContaBancaria;
                objCommand.Parameters.Add("@Descricao", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Parcela", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = Parcela;
                objCommand.Parameters.Add("@TotalParcelas", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = TotalParcelas;
                objCommand.Parameters.Add("@DataVencimento", FirebirdSql.Data.FirebirdClient.FbDbType.Date).Value = DataVencimento;
                objCommand.Parameters.Add("@Valor", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = Valor;
                objCommand.Parameters.Add("@DataPagamento", FirebirdSql.Data.FirebirdClient.FbDbType.Date).Value = DataPagamento;
                objCommand.Parameters.Add("@Descontos", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = Descontos;
                objCommand.Parameters.Add("@JurosMulta", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = JurosMulta;
                objCommand.Parameters.Add("@ValorPago", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = ValorPago;
                objCommand.Parameters.Add("@Competencia", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Competencia;
                objCommand.Parameters.Add("@CodigoReferencia", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoReferencia;
                objCommand.Parameters.Add("@Observacao", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Observacao;
                // Codigo must already hold the target key, for example from Inserir or Pesquisar;
                // left at its default of 0, the update targets a row with Codigo 0.
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = Codigo;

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
        /// Marca uma conta como paga com os valores informados.
        /// </summary>
        /// <param name="codigoConta">Código da conta a marcar como paga.</param>
        /// <param name="dataPagamento">Data do pagamento.</param>
        /// <param name="descontos">Valor dos descontos.</param>
        /// <param name="jurosMultas">Valor dos juros e multas.</param>
        /// <param name="valorPago">Valor total pago.</param>
        /// <throws>
        /// Throws caso ocorra alguma falha durante a operação.
        /// </throws>
        public void MarcarComoPaga(int codigoConta, DateTime dataPagamento, decimal descontos, decimal jurosMultas, decimal valorPago)
        {
            try
            {
                // Touches only the four payment columns of the row given by codigoConta; an
                // instance loaded by Pesquisar keeps its old payment values until it is searched
                // again.
                objCommand.CommandText = "UPDATE ContasPagar SET DataPagamento=@DataPagamento, Descontos=@Descontos, JurosMulta=@JurosMulta, ValorPago=@ValorPago WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                // Values are stored exactly as passed: nothing here checks valorPago against
                // Valor, descontos or jurosMultas, and the non-nullable arguments mean this method
                // cannot set these columns back to null.
                objCommand.Parameters.Add("@DataPagamento", FirebirdSql.Data.FirebirdClient.FbDbType.Date).Value = dataPagamento;
                objCommand.Parameters.Add("@Descontos", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = descontos;
                objCommand.Parameters.Add("@JurosMulta", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = jurosMultas;
                objCommand.Parameters.Add("@ValorPago", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = valorPago;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoConta;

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
        /// Pesquisa dados de uma conta a pagar no banco de dados.
        /// </summary>
        /// <param name="codigo">
        /// Indica o código da conta a pagar.
        /// </param>
        /// <returns>
        /// Retorna true caso a pesquisa seja realizada com êxito.
        /// </returns>
        /// <throws>
        /// Throws caso ocorra alguma falha durante a operação.
        /// </throws>
        public bool Pesquisar(int codigo)
        {
            // Stays false when no row matches, and in that case the properties keep their previous
            // values.
            bool retorno = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM ContasPagar WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigo;

                objConn.Open();
                // The reader goes into the shared objReader field from the base class rather than
                // a local variable.
                objReader = objCommand.ExecuteReader();

                // Only the first returned row is read into the properties.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    // Convert.ToInt32, Convert.ToDecimal and Convert.ToDateTime throw on a DBNull
                    // column, so these columns must hold values; the nullable properties go
                    // through the ReaderToNull helpers instead.
                    CodigoCategoriaContas = Convert.ToInt32(objReader["CodigoCategoriaContas"]);
                    CodigoFornecedor = ReaderToNullInt32(objReader["CodigoFornecedor"]);
                    CodigoContaBancaria = ReaderToNullInt32(objReader["CodigoContaBancaria"]);
                    // DBNull.ToString returns an empty string, so a null Descricao, Competencia or
                    // Observacao comes back as "" rather than null.
                    Descricao = objReader["Descricao"].ToString();
                    Parcela = Convert.ToInt32(objReader["Parcela"]);
                    TotalParcelas = Convert.ToInt32(objReader["TotalParcelas"]);
                    DataVencimento = Convert.ToDateTime(objReader["DataVencimento"]);
                    Valor = Convert.ToDecimal(objReader["Valor"]);
                    DataPagamento = ReaderToNullDateTime(objReader["DataPagamento"]);
                    Descontos = ReaderToNullDecimal(objReader["Descontos"]);
                    JurosMulta = ReaderToNullDecimal(objReader["JurosMulta"]);
                    ValorPago = ReaderToNullDecimal(objReader["ValorPago"]);
                    Competencia = objReader["Competencia"].ToString();
                    CodigoReferencia = ReaderToNullInt32(objReader["CodigoReferencia"]);
                    Observacao = objReader["Observacao"].ToString();
                    DataCadastro = Convert.ToDateTime(objReader["DataCadastro"]);

                    retorno = true;
                }
                // The reader is closed here, before the finally block closes the connection it
                // reads from.
                objReader.Close();
            }
            catch (Exception ex)
            {
                // Same wrapping as the other methods, so the inner exception carries the original
                // error.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Exclui uma conta a pagar do banco de dados.
        /// </summary>
        /// <param name="codigo">
        /// Indica o código da conta a pagar.
        /// </param>
        /// <throws>
        /// Throws caso ocorra alguma falha durante a operação.
        /// </throws>
        public void Excluir(int codigo)
        {
            try
            {
                // Deleting a key that does not exist affects no rows and raises no error, as the
                // affected count is not checked.
                objCommand.CommandText = "DELETE FROM ContasPagar WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigo;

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
        /// Lista todas as contas a pagar do banco de dados.
        /// </summary>
        /// <returns>
        /// Retorna um objeto <b>DataTable</b> com os itens encontrados no banco.
        /// </returns>
        /// <throws>
        /// Throws caso ocorra alguma falha durante a operação.
        /// </throws>
        public DataTable ListarTodos()
        {
            DataTable objTable = new DataTable();

            try
            {
                // Cleared so that parameters left by an earlier call are not sent with this
                // parameterless query.
                objCommand.Parameters.Clear();
                // Returns every row and column of the table with no filter or ORDER BY, so rows
                // come in whatever order the database gives.
                objCommand.CommandText = "SELECT ContasPagar.* FROM ContasPagar ";

                objAdapter.SelectCommand = objCommand;
                // Unlike the other methods, this one never opens or closes objConn: Fill is left
                // to manage the connection state.
                objAdapter.Fill(objTable);
            }
            catch (Exception ex)
            {
                // There is no finally block here because no connection was opened explicitly; on
                // failure the exception is wrapped and no table is returned.
                throw new Exception(ex.Message, ex);
            }

            // When the table has no rows, this is an empty DataTable rather than null.
            return objTable;
        }
    }
}
