/*
 * Records and reads the individual movements of a cash-register session in CaixaOperacao, where
 * Tipo marks each one as sangria (S), acréscimo (A), exclusão/estorno (E) or despesa (D). It
 * follows the same inherited command, connection, reader and adapter pattern: clear the
 * parameters, run, close the connection in finally, and rethrow failures wrapped in a new
 * Exception. Excluir only stamps DATADELETE, and Alterar, AlterarObservacao, Pesquisar and
 * ListarTodosPorCaixa ignore rows where it is set. ListarTodosPorCaixa appends movements to a
 * caller-supplied table whose columns line up with clsCaixa.CriarDataTableMovimentacao.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;
using System.Data.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsCaixaOperacao : clsConexao
    {
        public clsCaixaOperacao(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public int CodigoCaixa { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public DateTime DataOperacao { get; set; }
        public decimal? ValorEntrada { get; set; }
        public decimal? ValorSaida { get; set; }
        public string Tipo { get; set; }
        public string Observacao { get; set; }

        /// <summary>
        /// Stores a new movement and reads the generated key back into Codigo through RETURNING
        /// Codigo and ExecuteScalar.
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = "INSERT INTO CaixaOperacao (CodigoCaixa, CodigoFormaPagamento, " +
                    "DataOperacao, ValorEntrada, ValorSaida, Tipo, Observacao) VALUES " +
                    "(@CodigoCaixa, @CodigoFormaPagamento, @DataOperacao, @ValorEntrada, @ValorSaida, @Tipo, @Observacao) RETURNING Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoCaixa", CodigoCaixa);
                objCommand.Parameters.AddWithValue("@CodigoFormaPagamento", CodigoFormaPagamento);
                objCommand.Parameters.AddWithValue("@DataOperacao", DataOperacao);
                objCommand.Parameters.AddWithValue("@ValorEntrada", ValorEntrada);
                objCommand.Parameters.AddWithValue("@ValorSaida", ValorSaida);
                objCommand.Parameters.AddWithValue("@Tipo", Tipo);
                objCommand.Parameters.AddWithValue("@Observacao", Observacao);

                // When the command already carries a transaction, the connection is not opened
                // here, so the insert runs inside the caller's transaction.
                if (objCommand.Transaction == null) objConn.Open();
                this.Codigo = Convert.ToInt32(objCommand.ExecuteScalar());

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
        /// Overwrites every editable column of the movement identified by Codigo, while CodigoCaixa
        /// stays unchanged. A soft-deleted movement is left untouched and raises no error, because
        /// the WHERE clause matches no row.
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText = "UPDATE CaixaOperacao SET CodigoFormaPagamento=@CodigoFormaPagamento, DataOperacao=@DataOperacao, ValorEntrada=@ValorEntrada, " +
                     "ValorSaida=@ValorSaida, Tipo=@Tipo, Observacao=@Observacao WHERE Codigo=@Codigo AND DATADELETE IS NULL";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoFormaPagamento", CodigoFormaPagamento);
                objCommand.Parameters.AddWithValue("@DataOperacao", DataOperacao);
                objCommand.Parameters.AddWithValue("@ValorEntrada", ValorEntrada);
                objCommand.Parameters.AddWithValue("@ValorSaida", ValorSaida);
                objCommand.Parameters.AddWithValue("@Tipo", Tipo);
                objCommand.Parameters.AddWithValue("@Observacao", Observacao);
                objCommand.Parameters.AddWithValue("@Codigo", Codigo);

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
        /// Changes only Observacao. The codigoCaixa argument is matched against
        /// CaixaOperacao.Codigo, which is the movement's own key.
        /// </summary>
        public void AlterarObservacao(int codigoCaixa, string novaObservacao)
        {
            try
            {
                objCommand.CommandText = "UPDATE CaixaOperacao SET  Observacao=@Observacao WHERE Codigo=@Codigo AND DATADELETE IS NULL";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Observacao", novaObservacao);
                objCommand.Parameters.AddWithValue("@Codigo", codigoCaixa);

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
        /// Stamps DATADELETE with the server time instead of removing the row. There is no
        /// DATADELETE filter here, so deleting the same movement twice refreshes the timestamp.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                objCommand.CommandText = "UPDATE CaixaOperacao SET DATADELETE=CURRENT_TIMESTAMP WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                // Bound with an explicit Firebird integer type rather than a type inferred by
                // AddWithValue.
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
        /// Returns false for unknown and soft-deleted codes alike, and leaves the properties
        /// unchanged in both cases.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool retorno = false;

            try
            {

                objCommand.CommandText = "SELECT * FROM CaixaOperacao WHERE Codigo=@Codigo AND DATADELETE IS NULL";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Codigo", codigo);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())

                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoCaixa = Convert.ToInt32(objReader["CodigoCaixa"]);
                    CodigoFormaPagamento = Convert.ToInt32(objReader["CodigoFormaPagamento"]);
                    DataOperacao = Convert.ToDateTime(objReader["DataOperacao"]);
                    ValorEntrada = ReaderToNullDecimal(objReader["ValorEntrada"]);
                    ValorSaida = ReaderToNullDecimal(objReader["ValorSaida"]);
                    Tipo = objReader["Tipo"].ToString();
                    Observacao = objReader["Observacao"].ToString();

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
        /// Appends the session's live movements, oldest Codigo first, to dtMovimentacao and returns
        /// that same instance. Fill matches result columns to the table's existing columns by name,
        /// so the rows follow any seed row already in the table.
        /// </summary>
        public DataTable ListarTodosPorCaixa(int CodigoCaixa, DataTable dtMovimentacao)
        {

            try
            {

                // The NULL columns only fill the payment and order slots of the shared layout. The
                // INNER JOIN leaves out movements whose CodigoFormaPagamento has no
                // FormasPagamento row, and any Tipo other than S, A, E or D gets an empty
                // Descricao.
                objCommand.CommandText =
                    "SELECT DataOperacao AS DataHora, Tipo, NULL AS DataDeletePagamento, NULL AS DataDeletePedido, " +
                    "       CASE WHEN Tipo = 'S' THEN 'Saída - Sangria' " +
                    "            WHEN Tipo = 'A' THEN 'Entrada - Acréscimo' " +
                    "            WHEN Tipo = 'E' THEN 'Saída - Exclusão/Estorno' " +
                    "            WHEN Tipo = 'D' THEN 'Saída - Despesa' ELSE '' END AS Descricao, " +
                    "       ValorEntrada AS Entrada, ValorSaida AS Saida, " +
                    "       FormasPagamento.Descricao AS FormaPagamento, NULL AS CodigoPedido, " +
                    "       CaixaOperacao.Codigo AS CodigoCaixaOperacao,  FormasPagamento.Codigo AS CodigoFormaPagamento, CaixaOperacao.Observacao " +
                    "FROM CaixaOperacao " +
                    "INNER JOIN FormasPagamento ON CaixaOperacao.CodigoFormaPagamento = FormasPagamento.Codigo " +
                    "WHERE CaixaOperacao.CodigoCaixa=@CodigoCaixa AND CaixaOperacao.DATADELETE IS NULL " +
                    "ORDER BY CaixaOperacao.Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoCaixa", CodigoCaixa);


                objAdapter.SelectCommand = objCommand;


                objAdapter.Fill(dtMovimentacao);

               
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtMovimentacao;


        }

    }
}
