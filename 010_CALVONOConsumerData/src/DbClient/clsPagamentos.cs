/*
 * Stores, reads and lists payment rows for orders and cash registers in a Firebird database, using
 * the command, connection, reader and adapter inherited from clsConexao. The properties mirror one
 * Pagamentos row: Pesquisar fills them from the database, and Inserir writes them back and stores
 * the generated key in Codigo. Deleting a payment only stamps DataDelete and detaches the order
 * items and partial payments that pointed at it. ListarTodos hides stamped rows, while
 * ListarTodosPorCaixa returns them along with both delete stamps. Every method wraps any failure
 * in a plain Exception that keeps the original message and holds the original as InnerException.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsPagamentos : clsConexao
    {
        public clsPagamentos(string conexao) : base(conexao)
        {
        }

        public int Codigo { get; set; }

        public int? CodigoPedido { get; set; }

        public int CodigoFormaPagamento { get; set; }

        public decimal? Valor { get; set; }

        public DateTime? DataPagamento { get; set; }

        public int? CodigoCaixa { get; set; }

        public int CodigoCategoriaContas { get; set; }

        public int? CodigoContaCorrente { get; set; }

        public short? OperadoraCartao { get; set; }

        public string NumeroAutorizacaoCartao { get; set; }

        public string Observacao { get; set; }

        public DateTime DataCredito { get; set; }

        public decimal PercentualTaxa { get; set; }

        public long? NsuTransacao { get; set; }

        public short? NroParcela { get; set; }

        public int? CodSolicPagamentoFiscal { get; set; }
        public int? CodSolicPagamento { get; set; }

        /// <summary>
        /// Refuses to insert unless the globally open register still reports as open, so a register
        /// closed from another session cannot receive payments. The register comes from
        /// clsParametros.CodigoCaixaAberto and not from the CodigoCaixa property. DataPagamento is
        /// set by the server with current_timestamp, so the property's value is never written.
        /// </summary>
        public void Inserir()
        {
            try
            {
                clsCaixa vCaixa = new clsCaixa(this.Conexao);
                // Reading .Value throws when no register is open, and the catch below wraps that
                // error like any other.
                if (!vCaixa.EstaAberto(CALVONO.Common.clsParametros.CodigoCaixaAberto.Value))
                    throw new Exception("Erro ao realizar este pagamento. " + Environment.NewLine + "Você pode ter utilizado o mesmo usuário em computadores diferentes mas fechou este caixa em outro computador." + Environment.NewLine + Environment.NewLine + "Feche e abra novamente o programa para atualizar a situação do caixa.");

                // RETURNING Codigo makes ExecuteScalar yield the generated key, which is copied
                // into Codigo after the insert.
                objCommand.CommandText =
                    "INSERT INTO Pagamentos " +
                    "(CodigoPedido, CodigoFormaPagamento, Valor, DataPagamento, CodigoCaixa, CodigoCategoriaContas, CodigoContaCorrente, " +
                    "  OperadoraCartao, NumeroAutorizacaoCartao, Observacao, DataCredito, PercentualTaxa, " +
                    "  NsuTransacao, NroParcela, CodSolicPagamentoFiscal, CodSolicPagamento) " +
                    "VALUES " +
                    "(@CodigoPedido, @CodigoFormaPagamento, @Valor, current_timestamp, @CodigoCaixa, @CodigoCategoriaContas, @CodigoContaCorrente, " +
                    "  @OperadoraCartao, @NumeroAutorizacaoCartao, @Observacao, @DataCredito, @PercentualTaxa, " +
                    "  @NsuTransacao, @NroParcela, @CodSolicPagamentoFiscal, @CodSolicPagamento) " +
                    "RETURNING Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = this.CodigoPedido;
                objCommand.Parameters.Add("@CodigoFormaPagamento", FbDbType.Integer).Value = this.CodigoFormaPagamento;
                objCommand.Parameters.Add("@Valor", FbDbType.Decimal).Value = this.Valor;
                objCommand.Parameters.Add("@CodigoCaixa", FbDbType.Integer).Value = CALVONO.Common.clsParametros.CodigoCaixaAberto;
                objCommand.Parameters.Add("@CodigoCategoriaContas", FbDbType.Integer).Value = this.CodigoCategoriaContas;
                objCommand.Parameters.Add("@CodigoContaCorrente", FbDbType.Integer).Value = this.CodigoContaCorrente;
                objCommand.Parameters.Add("@OperadoraCartao", FbDbType.SmallInt).Value = this.OperadoraCartao;
                objCommand.Parameters.AddWithValue("@DataCredito", this.DataCredito);
                objCommand.Parameters.AddWithValue("@PercentualTaxa", this.PercentualTaxa);
                // A null authorization number is stored as an empty string, and this also changes
                // the property on the instance.
                if (NumeroAutorizacaoCartao == null) NumeroAutorizacaoCartao = "";
                objCommand.Parameters.Add("@NumeroAutorizacaoCartao", FbDbType.VarChar, 20).Value = this.NumeroAutorizacaoCartao;
                objCommand.Parameters.AddWithValue("@NsuTransacao", this.NsuTransacao);
                objCommand.Parameters.AddWithValue("@NroParcela", this.NroParcela);
                objCommand.Parameters.AddWithValue("@CodSolicPagamentoFiscal", this.CodSolicPagamentoFiscal);
                objCommand.Parameters.AddWithValue("@CodSolicPagamento", this.CodSolicPagamento);
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar, 80).Value = this.Observacao;

                objConn.Open();
                // The connection is opened only now, after every parameter is set, and the finally
                // block closes it even when the insert fails.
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
        /// Soft-deletes payment codigo: items in ItensPedido and PagamentoParcial that point at it
        /// get a null CodigoPagamento, then the payment row gets DataDelete. The row itself stays
        /// in the table, so Pesquisar can still load it afterwards.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                // Unless the instance joined a caller's transaction, the three statements run one
                // after another with no transaction, so a failure partway leaves the earlier
                // unlinks applied.
                if (objCommand.Transaction == null) objConn.Open();
                //liberar os itens amarrados
                objCommand.CommandText =
                    "update ItensPedido set " +
                    "   CodigoPagamento = null " +
                    "where " +
                    "   CodigoPagamento = @CodigoPagamento ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = codigo;

                objCommand.ExecuteNonQuery();

                //liberar os itens amarrados
                objCommand.CommandText =
                    "update PagamentoParcial set " +
                    "   CodigoPagamento = null " +
                    "where " +
                    "   CodigoPagamento = @CodigoPagamento ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = codigo;

                objCommand.ExecuteNonQuery();

                // This is an UPDATE with no RETURNING clause, so the scalar read below carries no
                // key.
                objCommand.CommandText = @"UPDATE Pagamentos SET DataDelete = CURRENT_TIMESTAMP where   Codigo = @Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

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
        /// Loads the row with key codigo into the properties and returns true, or returns false and
        /// leaves the properties untouched when no row matches. DataDelete is not checked, so
        /// soft-deleted payments load as well.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool vOk = false;
            try
            {
                objCommand.CommandText =
                    "SELECT * FROM Pagamentos WHERE Codigo=@Codigo ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    // Columns read with Convert directly, such as Codigo, Valor, DataCredito and
                    // PercentualTaxa, throw InvalidCastException on DBNull. The nullable columns
                    // go through the base class's ReaderToNull helpers instead.
                    this.Codigo = Convert.ToInt32(objReader["Codigo"]);
                    this.CodigoPedido = ReaderToNullInt32(objReader["CodigoPedido"]);
                    this.CodigoFormaPagamento = Convert.ToInt32(objReader["CodigoFormaPagamento"]);
                    this.Valor = Convert.ToDecimal(objReader["Valor"]);
                    this.DataPagamento = ReaderToNullDateTime(objReader["DataPagamento"]);
                    this.CodigoCaixa = ReaderToNullInt32(objReader["CodigoCaixa"]);
                    this.CodigoCategoriaContas = Convert.ToInt32(objReader["CodigoCategoriaContas"]);
                    this.CodigoContaCorrente = ReaderToNullInt32(objReader["CodigoContaCorrente"]);
                    this.OperadoraCartao = ReaderToNullInt16(objReader["OperadoraCartao"]);
                    this.NumeroAutorizacaoCartao = ReaderToNullString(objReader["NumeroAutorizacaoCartao"]);
                    this.Observacao = ReaderToNullString(objReader["Observacao"]);
                    this.DataCredito = Convert.ToDateTime(objReader["DataCredito"]);
                    this.PercentualTaxa = Convert.ToDecimal(objReader["PercentualTaxa"]);
                    this.NsuTransacao = ReaderToNullInt64(objReader["NsuTransacao"]);
                    this.NroParcela = ReaderToNullInt16(objReader["NroParcela"]);
                    this.CodSolicPagamentoFiscal = ReaderToNullInt32(objReader["CodSolicPagamentoFiscal"]);
                    this.CodSolicPagamento = ReaderToNullInt32(objReader["CodSolicPagamento"]);

                    vOk = true;
                }
                // The reader is closed only when no exception occurs, but the finally block still
                // closes the connection either way.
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
            return vOk;
        }

        /// <summary>
        /// Subtracts the change (troco) from one payment of the order: the one with the highest
        /// Codigo among payments with form code 1 whose Valor is strictly greater than troco. For
        /// example, with payments 7 = 50 and 9 = 100 and troco 30, code 9 drops to 70. With troco
        /// 60, only 9 qualifies. With troco 100, neither qualifies and nothing changes.
        /// </summary>
        public void AjustarTroco(int codigoPedido, decimal troco)
        {
            // Ajusta o troco
            int vCodigo = 0;
            try
            {
                // coalesce turns "no matching payment" into 0, which the vCodigo > 0 check below
                // treats as nothing to adjust. Soft-deleted payments are not excluded here.
                objCommand.CommandText =
                   "select " +
                   "   coalesce(max(Codigo), 0) as Codigo " +
                   "from Pagamentos " +
                   "where " +
                   "   CodigoPedido = @CodigoPedido and " +
                   "   CodigoFormaPagamento = 1 and " +
                   "   Valor > @Troco ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objCommand.Parameters.Add("@Troco", FbDbType.Decimal).Value = troco;

                objConn.Open();
                vCodigo = Convert.ToInt32(objCommand.ExecuteScalar());

                // The lookup and the update run on two separate openings of the connection with no
                // transaction, so the chosen row is not locked between them.
                objConn.Close();
                if (vCodigo > 0)
                {
                    objCommand.CommandText =
                       "update Pagamentos set " +
                       "   Valor = Valor - @Troco " +
                       "where " +
                       "   Codigo = @Codigo ";
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = vCodigo;
                    objCommand.Parameters.Add("@Troco", FbDbType.Decimal).Value = troco;

                    objConn.Open();
                    objCommand.ExecuteNonQuery();
                }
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
        /// Returns the order's payments that are not soft-deleted, ordered by key, with the form
        /// description and the card operator name joined in. The operator name becomes an empty
        /// string when there is no operator.
        /// </summary>
        public DataTable ListarTodos(int codigoPedido)
        {
            var vTabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = @"SELECT Pagamentos.*,
                                     FormasPagamento.Descricao,
                                     coalesce(OperadoraCartao.Nome, '') AS NomeOperadoraCartao,
                                     Observacao
                              FROM Pagamentos
                                    INNER JOIN FormasPagamento
                                            ON Pagamentos.CodigoFormaPagamento = FormasPagamento.Codigo
                                    LEFT JOIN OperadoraCartao on Pagamentos.OperadoraCartao = OperadoraCartao.Codigo
                             WHERE CodigoPedido=@CodigoPedido AND Pagamentos.DataDelete IS NULL ORDER BY Codigo";
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objAdapter.SelectCommand = objCommand;
                // The connection is never opened here, because DataAdapter.Fill opens a closed
                // connection itself and closes it again afterwards.
                objAdapter.Fill(vTabela);

                // DESCRICAOCOMBANDEIRA is the form description and the operator name joined with a
                // space. It is trimmed so that a payment with no operator ends up with the
                // description alone, not with a trailing space.
                vTabela.Columns.Add("DESCRICAOCOMBANDEIRA", typeof(string));
                for (int i = 0; i < vTabela.Rows.Count; i++)
                {
                    string Descricao = vTabela.Rows[i]["DESCRICAO"].ToString() + " " + vTabela.Rows[i]["NomeOperadoraCartao"].ToString();
                    vTabela.Rows[i]["DESCRICAOCOMBANDEIRA"] = Descricao.Trim();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return vTabela;
        }

        /// <summary>
        /// Appends every payment of register CodigoCaixa to the caller's dtMovimentacao and returns
        /// that same table, so existing rows and columns in it are kept. Deleted payments and
        /// payments of deleted orders are not filtered out. Their DataDeletePagamento and
        /// DataDeletePedido columns are returned so the caller can decide what to do with them.
        /// </summary>
        public DataTable ListarTodosPorCaixa(int CodigoCaixa, DataTable dtMovimentacao)
        {
            try
            {
                // The columns are shaped as a cash movement: Valor as Entrada, with Saida and
                // CodigoCaixaOperacao null and Tipo empty. Observacao carries the name of the
                // client linked through the current account, or an empty string.
                objCommand.CommandText = "SELECT DataPagamento AS DataHora, '' AS Tipo, Pagamentos.DataDelete AS DataDeletePagamento, Pedidos.DataDelete AS DataDeletePedido, " +
                    "      COALESCE(Pagamentos.CodigoPedido, 'Recebimento - Fiado', 'Pedido ' || Pagamentos.CodigoPedido)  AS Descricao,  " +
                    "       Valor AS Entrada, NULL AS Saida, FormasPagamento.Descricao AS FormaPagamento, Pagamentos.CodigoPedido,  " +
                    "       NULL AS CodigoCaixaOperacao,  FormasPagamento.Codigo AS CodigoFormaPagamento, Pedidos.Numero,  " +
                    "       COALESCE(Contatos.Nome, Contatos.Nome, '') AS Observacao, DataCredito, PercentualTaxa, " +
                    "      FormasPagamento.Descricao || coalesce(' ' || opcar.NOME, '') AS FormaPagamentoComOperadora " +
                    "FROM Pagamentos " +
                    "         INNER JOIN FormasPagamento " +
                    "                     ON Pagamentos.CodigoFormaPagamento = FormasPagamento.Codigo " +
                    "                LEFT JOIN Pedidos ON Pagamentos.CodigoPedido = Pedidos.Codigo " +
                    "                LEFT JOIN ContaCorrente ON Pagamentos.CodigoContaCorrente = ContaCorrente.Codigo " +
                    "                LEFT JOIN Contatos " +
                    "                     ON ContaCorrente.CodigoCliente = Contatos.Codigo" +
                    "      LEFT JOIN OperadoraCartao opcar on opcar.CODIGO = PAGAMENTOS.OPERADORACARTAO WHERE CodigoCaixa=@CodigoCaixa ORDER BY Pagamentos.Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoCaixa", CodigoCaixa);
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtMovimentacao);

                // Descricao is rebuilt only for rows joined to an order that has a Numero. Rows
                // with no order keep the text produced by the query. Numero -2, -1 and 0 get the
                // labels written below. Any other number becomes the MesaOuComandaDescricao
                // parameter plus the number. For example, order 15 with Numero 4 gives "Pedido nº
                // 15 (" + that parameter + " 4)".
                for (int i = 0; i < dtMovimentacao.Rows.Count; i++)
                {
                    if (dtMovimentacao.Rows[i]["Numero"] != DBNull.Value)
                    {
                        if (Convert.ToInt32(dtMovimentacao.Rows[i]["Numero"]) == -2)
                        {
                            dtMovimentacao.Rows[i]["Descricao"] = "Pedido nº " + dtMovimentacao.Rows[i]["CodigoPedido"] + " (Caixa)";
                        }
                        else if (Convert.ToInt32(dtMovimentacao.Rows[i]["Numero"]) == -1)
                        {
                            dtMovimentacao.Rows[i]["Descricao"] = "Pedido nº " + dtMovimentacao.Rows[i]["CodigoPedido"] + " (Balcão)";
                        }
                        else if (Convert.ToInt32(dtMovimentacao.Rows[i]["Numero"]) == 0)
                        {
                            dtMovimentacao.Rows[i]["Descricao"] = "Pedido nº " + dtMovimentacao.Rows[i]["CodigoPedido"] + " (Delivery)";
                        }
                        else
                        {
                            dtMovimentacao.Rows[i]["Descricao"] = "Pedido nº " + dtMovimentacao.Rows[i]["CodigoPedido"] + " (" + CALVONO.Common.clsParametros.MesaOuComandaDescricao + " " + dtMovimentacao.Rows[i]["Numero"] + ")";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dtMovimentacao;
        }
    }
}
