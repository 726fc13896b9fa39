/*
 * Keeps a customer's running account ledger in the ContaCorrente table, using each instance's
 * properties as a buffer for one row. The insert methods write a row and copy its SaldoFinal to
 * the customer's Contatos record in one transaction. The lookup methods fill the properties from
 * one row and return whether a row was found. The listing methods return DataTables with added
 * HTML-formatted columns for display. Estornar appends an entry that reverses an earlier one, and
 * can also undo the linked payment and cash-register records. Every method opens and closes the
 * inherited connection itself, so calls on one instance must not nest.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsContaCorrente: clsConexao
    {
        /// <summary>
        /// Only passes the connection string to the base class, which supplies the objConn,
        /// objCommand, objReader and objAdapter members reused by every method here.
        /// </summary>
        public clsContaCorrente(string conexao): base(conexao)
        {
        }

        /// <summary>
        /// Key of the loaded or inserted entry; the insert methods and Estornar overwrite it with
        /// the key the database generated for the new row.
        /// </summary>
        public int Codigo { get; set; }
        public int CodigoCliente { get; set; }
        public int? CodigoPedido { get; set; }
        public string Observacao { get; set; }
        public DateTime DataHora { get; set; }
        /// <summary>
        /// SaldoInicial and SaldoFinal are the balance before and after this entry; the insert
        /// methods store whatever the caller set and do not compute them.
        /// </summary>
        public decimal SaldoInicial { get; set; }
        public decimal? Credito { get; set; }
        public decimal? Debito { get; set; }
        public decimal SaldoFinal { get; set; }
        public int? CodigoPagamento { get; set; }
        /// <summary>
        /// Written by both insert methods, but none of the lookup methods loads it back.
        /// </summary>
        public string Importado { get; set; }
        /// <summary>
        /// Inserir_ImportacaoFiado does not write this and PesquisarUltimo_ImportacaoFiado does not
        /// read it; Estornar takes the reversal's user from this property on the calling instance.
        /// </summary>
        public int? CodigoUsuario { get; set; }
        /// <summary>
        /// Set only on entries created by Estornar, where it holds the Codigo of the entry being
        /// reversed; neither insert method writes it.
        /// </summary>
        public int? CodigoContaEstornada { get; set; }

        /// <summary>
        /// The caller must fill the properties first, including both balances, because the method
        /// stores SaldoFinal as the customer's current balance without recalculating it.
        /// </summary>
        public void Inserir()
        {
            objConn.Open();

            // The insert and the balance update share this transaction, so the ledger row and the
            // Contatos balance are committed or discarded together.
            FbTransaction transacao = objConn.BeginTransaction();

            try
            {
                objCommand.Transaction = transacao;

                // RETURNING Codigo makes the INSERT yield the generated key as a one-row result,
                // which ExecuteScalar reads below.
                objCommand.CommandText = "INSERT INTO ContaCorrente " +
                                            "(CodigoCliente, CodigoPedido, Observacao, DataHora, SaldoInicial, Credito, Debito, " +
                                            "SaldoFinal, CodigoPagamento, Importado, CodigoUsuario) " +
                                            "VALUES (@CodigoCliente, @CodigoPedido, @Observacao, @DataHora, @SaldoInicial, @Credito, @Debito, " +
                                            "@SaldoFinal, @CodigoPagamento, @Importado, @CodigoUsuario) " +
                                            "RETURNING Codigo";
                // The command object is shared by all methods, so parameters left over from an
                // earlier call are removed before this call's parameters are added.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCliente", FbDbType.Integer).Value = CodigoCliente;
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = Observacao;
                objCommand.Parameters.Add("@DataHora", FbDbType.TimeStamp).Value = DataHora;
                objCommand.Parameters.Add("@SaldoInicial", FbDbType.Double).Value = SaldoInicial;
                objCommand.Parameters.Add("@Credito", FbDbType.Double).Value = Credito;
                objCommand.Parameters.Add("@Debito", FbDbType.Double).Value = Debito;
                objCommand.Parameters.Add("@SaldoFinal", FbDbType.Double).Value = SaldoFinal;
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = CodigoPagamento;
                objCommand.Parameters.Add("@Importado", FbDbType.Char).Value = Importado;
                objCommand.Parameters.Add("@CodigoUsuario", FbDbType.Integer).Value = CodigoUsuario;

                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());

                // The parameter collection is deliberately not cleared, so @SaldoFinal and
                // @CodigoCliente added for the INSERT are reused here.
                objCommand.CommandText = "UPDATE Contatos SET SaldoAtualContaCorrente=@SaldoFinal " +
                                            "WHERE Codigo=@CodigoCliente";
                objCommand.ExecuteNonQuery();

                transacao.Commit();
            }
            catch (Exception erro)
            {
                // Undoes the INSERT if the balance update fails, or the reverse. The rethrow keeps
                // the original exception as InnerException, but callers only see a plain Exception
                // type.
                transacao.Rollback();
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }
        /// <summary>
        /// Same two-step transaction as Inserir, except that CodigoUsuario is left out of the
        /// INSERT, so that column gets whatever the table assigns when no value is given.
        /// </summary>
        public void Inserir_ImportacaoFiado()
        {
            objConn.Open();

            FbTransaction transacao = objConn.BeginTransaction();

            try
            {
                objCommand.Transaction = transacao;

                objCommand.CommandText = "INSERT INTO ContaCorrente " +
                                            "(CodigoCliente, CodigoPedido, Observacao, DataHora, SaldoInicial, Credito, Debito, " +
                                            "SaldoFinal, CodigoPagamento, Importado) " +
                                            "VALUES (@CodigoCliente, @CodigoPedido, @Observacao, @DataHora, @SaldoInicial, @Credito, @Debito, " +
                                            "@SaldoFinal, @CodigoPagamento, @Importado) " +
                                            "RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCliente", FbDbType.Integer).Value = CodigoCliente;
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = Observacao;
                objCommand.Parameters.Add("@DataHora", FbDbType.TimeStamp).Value = DataHora;
                objCommand.Parameters.Add("@SaldoInicial", FbDbType.Double).Value = SaldoInicial;
                objCommand.Parameters.Add("@Credito", FbDbType.Double).Value = Credito;
                objCommand.Parameters.Add("@Debito", FbDbType.Double).Value = Debito;
                objCommand.Parameters.Add("@SaldoFinal", FbDbType.Double).Value = SaldoFinal;
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = CodigoPagamento;
                objCommand.Parameters.Add("@Importado", FbDbType.Char).Value = Importado;

                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());

                objCommand.CommandText = "UPDATE Contatos SET SaldoAtualContaCorrente=@SaldoFinal " +
                                            "WHERE Codigo=@CodigoCliente";
                objCommand.ExecuteNonQuery();

                transacao.Commit();
            }
            catch (Exception erro)
            {
                transacao.Rollback();
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Single UPDATE with no transaction. If no entry has the given code, no row changes and no
        /// error is raised.
        /// </summary>
        public void AlterarCodigoPagamento(int codigoContaCorrente, int codigoPagamento)
        {
            try
            {
                objCommand.CommandText = "UPDATE ContaCorrente SET CodigoPagamento=@CodigoPagamento WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = codigoPagamento;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigoContaCorrente;

                // The connection is opened only after the command is prepared; the finally block
                // closes it even when the UPDATE throws.
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Loads the customer's most recent entry. Estornar uses it to find the current balance
        /// that a reversal must start from.
        /// </summary>
        public bool PesquisarUltimo(int codigoCliente)
        {
            bool retorno = false;
            try
            {
                // FIRST 1 with ORDER BY Codigo DESC returns the row with the highest key, so
                // "last" means the most recently inserted entry.
                objCommand.CommandText = "SELECT FIRST 1 * FROM ContaCorrente " +
                                            "WHERE CodigoCliente=@CodigoCliente " +
                                            "ORDER BY Codigo DESC ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCliente", FbDbType.Integer).Value = codigoCliente;

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                // When the customer has no entries, no property is touched and false is returned,
                // so the instance keeps any values it held before.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoCliente = Convert.ToInt32(objReader["codigoCliente"]);
                    CodigoPedido = ReaderToNullInt32(objReader["CodigoPedido"]);
                    // A NULL Observacao becomes an empty string because DBNull.ToString() returns
                    // "".
                    Observacao = objReader["Observacao"].ToString();
                    DataHora = Convert.ToDateTime(objReader["DataHora"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    Credito = ReaderToNullDecimal(objReader["Credito"]);
                    Debito = ReaderToNullDecimal(objReader["Debito"]);
                    SaldoFinal = Convert.ToDecimal(objReader["SaldoFinal"]);
                    CodigoPagamento = ReaderToNullInt32(objReader["CodigoPagamento"]);
                    CodigoUsuario = ReaderToNullInt32(objReader["CodigoUsuario"]);
                    CodigoContaEstornada = ReaderToNullInt32(objReader["CodigoContaEstornada"]);

                    retorno = true;
                }

                objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }
        /// <summary>
        /// Reads the same row as PesquisarUltimo but leaves CodigoUsuario and CodigoContaEstornada
        /// unread, so those two properties keep their previous values.
        /// </summary>
        public bool PesquisarUltimo_ImportacaoFiado(int codigoCliente)
        {
            bool retorno = false;
            try
            {
                objCommand.CommandText = "SELECT FIRST 1 * FROM ContaCorrente " +
                                            "WHERE CodigoCliente=@CodigoCliente " +
                                            "ORDER BY Codigo DESC ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCliente", FbDbType.Integer).Value = codigoCliente;

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoCliente = Convert.ToInt32(objReader["codigoCliente"]);
                    CodigoPedido = ReaderToNullInt32(objReader["CodigoPedido"]);
                    Observacao = objReader["Observacao"].ToString();
                    DataHora = Convert.ToDateTime(objReader["DataHora"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    Credito = ReaderToNullDecimal(objReader["Credito"]);
                    Debito = ReaderToNullDecimal(objReader["Debito"]);
                    SaldoFinal = Convert.ToDecimal(objReader["SaldoFinal"]);
                    CodigoPagamento = ReaderToNullInt32(objReader["CodigoPagamento"]);

                    retorno = true;
                }

                objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Looks up one entry by its key. Estornar uses it to load the entry being reversed.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool retorno = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM ContaCorrente " +
                                            "WHERE Codigo=@Codigo " +
                                            "ORDER BY Codigo DESC ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoCliente = Convert.ToInt32(objReader["codigoCliente"]);
                    CodigoPedido = ReaderToNullInt32(objReader["CodigoPedido"]);
                    Observacao = objReader["Observacao"].ToString();
                    DataHora = Convert.ToDateTime(objReader["DataHora"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    Credito = ReaderToNullDecimal(objReader["Credito"]);
                    Debito = ReaderToNullDecimal(objReader["Debito"]);
                    SaldoFinal = Convert.ToDecimal(objReader["SaldoFinal"]);
                    CodigoPagamento = ReaderToNullInt32(objReader["CodigoPagamento"]);
                    CodigoUsuario = ReaderToNullInt32(objReader["CodigoUsuario"]);
                    CodigoContaEstornada = ReaderToNullInt32(objReader["CodigoContaEstornada"]);

                    retorno = true;
                }

                objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Several entries can reference the same order; only the first row read is loaded, which
        /// is the newest one because of the descending order. AddWithValue infers the parameter
        /// type from the int argument.
        /// </summary>
        public bool PesquisarPorPedido(int codigo)
        {
            bool retorno = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM ContaCorrente " +
                                            "WHERE CodigoPedido=@CodigoPedido " +
                                            "ORDER BY Codigo DESC ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoPedido", codigo);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoCliente = Convert.ToInt32(objReader["codigoCliente"]);
                    CodigoPedido = ReaderToNullInt32(objReader["CodigoPedido"]);
                    Observacao = objReader["Observacao"].ToString();
                    DataHora = Convert.ToDateTime(objReader["DataHora"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    Credito = ReaderToNullDecimal(objReader["Credito"]);
                    Debito = ReaderToNullDecimal(objReader["Debito"]);
                    SaldoFinal = Convert.ToDecimal(objReader["SaldoFinal"]);
                    CodigoPagamento = ReaderToNullInt32(objReader["CodigoPagamento"]);
                    CodigoUsuario = ReaderToNullInt32(objReader["CodigoUsuario"]);
                    CodigoContaEstornada = ReaderToNullInt32(objReader["CodigoContaEstornada"]);

                    retorno = true;
                }

                objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Finds the entry whose CodigoContaEstornada points at the given code, so true means that
        /// entry has already been reversed. The properties are then filled with the reversal entry,
        /// not the original.
        /// </summary>
        public bool PesquisarLancamentoEstornado(int codigo)
        {
            bool retorno = false;
            try
            {
                objCommand.CommandText = "SELECT FIRST 1 * FROM ContaCorrente " +
                                            "WHERE CodigoContaEstornada=@Codigo " +
                                            "ORDER BY Codigo DESC";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Codigo", codigo);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoCliente = Convert.ToInt32(objReader["codigoCliente"]);
                    CodigoPedido = ReaderToNullInt32(objReader["CodigoPedido"]);
                    Observacao = objReader["Observacao"].ToString();
                    DataHora = Convert.ToDateTime(objReader["DataHora"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    Credito = ReaderToNullDecimal(objReader["Credito"]);
                    Debito = ReaderToNullDecimal(objReader["Debito"]);
                    SaldoFinal = Convert.ToDecimal(objReader["SaldoFinal"]);
                    CodigoPagamento = ReaderToNullInt32(objReader["CodigoPagamento"]);
                    CodigoUsuario = ReaderToNullInt32(objReader["CodigoUsuario"]);
                    CodigoContaEstornada = ReaderToNullInt32(objReader["CodigoContaEstornada"]);

                    retorno = true;
                }

                objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Builds a statement for one customer, oldest entry first, with an opening-balance row on
        /// top. Each row gets an HTML Info label and a single Valor amount. A limit of 0 or less
        /// means no row cap.
        /// </summary>
        public DataTable ListarExtrato(int codigoCliente, DateTime? dataIni, DateTime? dataFim, int limit)
        {
            DataTable dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCliente", FbDbType.Integer).Value = codigoCliente;

                string first = "";
                if (limit > 0)
                {
                    first = "FIRST " + limit.ToString(); 
                }

                // The LEFT JOINs keep entries that have no order, no user or no reversal. The
                // self-join on ContaCorrente adds the code and time of the entry that reversed
                // each row, or NULL when none did.
                objCommand.CommandText = "SELECT " + first + " ContaCorrente.*, Pedidos.Numero, COALESCE(Usuarios.Login, 'Nao informado') Login, " +
                    "       Estorno.Codigo CodigoEstorno, Estorno.DataHora DataHoraEstorno " +
                    "FROM ContaCorrente " +
                    "LEFT JOIN Pedidos ON ContaCorrente.CodigoPedido=Pedidos.Codigo " +
                    "       LEFT JOIN Usuarios ON ContaCorrente.CodigoUsuario = Usuarios.Codigo " +
                    "       LEFT JOIN ContaCorrente Estorno ON ContaCorrente.Codigo = Estorno.CodigoContaEstornada " +
                    "WHERE ContaCorrente.CodigoCliente=@CodigoCliente ";

                if (dataIni.HasValue)
                {
                    objCommand.CommandText += " AND ContaCorrente.DataHora >= @DataIni";
                    // Only the date part is used, so a start value of any time of day includes
                    // everything from midnight of that day.
                    objCommand.Parameters.Add("@DataIni", FbDbType.TimeStamp).Value = dataIni.Value.Date;
                }

                if (dataFim.HasValue)
                {
                    objCommand.CommandText += " AND ContaCorrente.DataHora <= @DataFim";
                    // The upper bound is the end date at 23:59:00, built from its date part plus
                    // 23 hours and 59 minutes.
                    objCommand.Parameters.Add("@DataFim", FbDbType.TimeStamp).Value = dataFim.Value.Date.AddHours(23).AddMinutes(59);
                }

                // Descending order makes FIRST keep the newest entries when a limit is given.
                objCommand.CommandText += " ORDER BY ContaCorrente.Codigo DESC";

                objAdapter.SelectCommand = objCommand;
                // The adapter opens and closes the connection itself when it is closed, which is
                // why this method never calls objConn.Open.
                objAdapter.Fill(dt);

                //Reordenar para listar
                dt.DefaultView.Sort = "Codigo";
                // Re-sorts the fetched rows ascending for display. For example, with limit 3 and
                // entries 1 to 5, the query returns 5, 4, 3 and this step produces 3, 4, 5.
                dt = dt.DefaultView.ToTable();

                // The two display columns are added after ToTable so they exist on the table that
                // is returned.
                dt.Columns.Add("Info", typeof(string));
                dt.Columns.Add("Valor", typeof(decimal));

                //Inserir linha com o saldo inicial
                if (dt.Rows.Count > 0)
                {
                    // The opening balance is the SaldoInicial of the oldest row shown, not of the
                    // customer's first entry ever, so a limit or a start date changes it. Every
                    // column of this row except Info stays DBNull.
                    DataRow linha = dt.NewRow();
                    linha["Info"] = "<b>SALDO INICIAL: " + Convert.ToDecimal(dt.Rows[0]["SALDOINICIAL"]).ToString("n2") + "</b>";
                    dt.Rows.InsertAt(linha, 0);
                }

                // The loop also visits the opening-balance row. There, every test fails, so it
                // only gets "</br>" plus an empty Observacao appended to its label.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Valor takes Debito when present and falls back to Credito, so a row with
                    // both set shows its debit.
                    if (dt.Rows[i]["Debito"] != DBNull.Value)
                    {
                        dt.Rows[i]["Valor"] = Convert.ToDecimal(dt.Rows[i]["Debito"]);
                    }
                    else if (dt.Rows[i]["Credito"] != DBNull.Value)
                    {
                        dt.Rows[i]["Valor"] = Convert.ToDecimal(dt.Rows[i]["Credito"]);
                    }

                    // The label uses CodigoPedido, the order's key, while the joined
                    // Pedidos.Numero stays in its own column.
                    if (dt.Rows[i]["CodigoPedido"] != DBNull.Value)
                    {
                        //Mostrar número do pedido quando o lançamento for um fiado     
                        dt.Rows[i]["Info"] = string.Format("<b>Fiado (#{0})</b>", dt.Rows[i]["CodigoPedido"]);
                    }
                    else
                    {
                        // Without an order link, an entry with CodigoContaEstornada is labelled as
                        // a reversal. Otherwise a debit is labelled as a payment and a credit as a
                        // fiado.
                        if (dt.Rows[i]["CodigoContaEstornada"] == DBNull.Value)
                        {
                            if (dt.Rows[i]["Debito"] != DBNull.Value)
                            {
                                dt.Rows[i]["Info"] = "<b>Pagamento</b>";
                            }
                            else if (dt.Rows[i]["Credito"] != DBNull.Value)
                            {
                                dt.Rows[i]["Info"] = "<b>Fiado</b>";
                            }
                        }
                        else
                        {
                            dt.Rows[i]["Info"] = "<b>Estorno</b>";
                        }
                    }

                    // Runs for every row, after the label is chosen, so the observation text
                    // always follows a line break.
                    dt.Rows[i]["Info"] = dt.Rows[i]["Info"].ToString() + "</br>" + dt.Rows[i]["Observacao"].ToString();
                }
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }

            return dt;
        }

        /// <summary>
        /// Lists customers who have at least one ledger entry, with derived display columns for
        /// status, credit usage and name.
        /// </summary>
        public DataTable ListarClientesComContaCorrente()
        {
            DataTable dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();

                // The INNER JOIN drops contacts without entries, and COUNT(*) gives each
                // customer's number of entries. Results are ordered by name.
                objCommand.CommandText = "SELECT Contatos.Codigo, Nome, FonePrincipal, LimiteCreditoContaCorrente, SaldoAtualContaCorrente, ArquivarFiado, COUNT(*) " +
                    " FROM Contatos INNER JOIN ContaCorrente ON Contatos.Codigo=ContaCorrente.CodigoCliente " +
                    " GROUP BY Contatos.Codigo, Nome, FonePrincipal, LimiteCreditoContaCorrente, SaldoAtualContaCorrente, ArquivarFiado" +
                    " ORDER BY Nome ";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                dt.Columns.Add("Porcentagem", typeof(int));
                dt.Columns.Add("Situacao", typeof(string));
                dt.Columns.Add("NomeInfo", typeof(string));

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    //Situação
                    if (Convert.ToDecimal(dt.Rows[i]["SaldoAtualContaCorrente"]) > 0)
                    {
                        // Only a balance above zero gives "D"; zero and negative balances both
                        // give "H".
                        dt.Rows[i]["Situacao"] = "D";
                    }
                    else
                    {
                        dt.Rows[i]["Situacao"] = "H";
                    }

                    //Porcentagem
                    if (Convert.ToDecimal(dt.Rows[i]["LimiteCreditoContaCorrente"]) > 0)
                    {
                        // Balance as a percentage of the credit limit. A balance of 150 with a
                        // limit of 200 gives 75, and a balance of 300 gives 150, because nothing
                        // caps the result at 100.
                        decimal perc = (Convert.ToDecimal(dt.Rows[i]["SaldoAtualContaCorrente"]) * 100) / Convert.ToDecimal(dt.Rows[i]["LimiteCreditoContaCorrente"]);
                        if (perc < 0)
                        {
                            perc = 0; //Mostrar barra vazia
                        }

                        // Math.Round uses banker's rounding by default, so 62.5 becomes 62 and
                        // 63.5 becomes 64.
                        dt.Rows[i]["Porcentagem"] = Convert.ToInt32(Math.Round(perc, 0));
                    }
                    else
                    {
                        // A limit of zero or less would make the division meaningless, so such
                        // customers show 0.
                        dt.Rows[i]["Porcentagem"] = 0;
                    }

                    //Nome
                    string nome = dt.Rows[i]["Nome"].ToString();
                    // A NULL phone becomes "" through ToString, so no line break is added for it.
                    string fone = dt.Rows[i]["FonePrincipal"].ToString();
                    if (fone != "")
                    {
                        nome = nome + "</br>" + fone;
                    }

                    //Nome Info
                    dt.Rows[i]["NomeInfo"] = nome; 
                }
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }

            return dt;
        }

        /// <summary>
        /// Appends an entry that cancels CodigoContaEstornada's amount, starting from the
        /// customer's current balance. Optionally it also detaches and deletes the linked payment
        /// and records its removal in the cash register. All writes share one transaction.
        /// CodigoUsuario must be set on this instance before the call.
        /// </summary>
        public void Estornar(int CodigoContaCorrente, bool removerRecebimento, string observacaoEstorno)
        {
            // Used to flip the sign of an amount that points the wrong way for a reversal.
            int multiplier = -1;

            objConn.Open();
            FbTransaction transacao = objConn.BeginTransaction();

            try
            {
                // Fresh instances are used for the lookups because Pesquisar and PesquisarUltimo
                // close their own connection when they finish. Calling them on this instance would
                // close the connection that carries the open transaction.
                clsContaCorrente cc = new clsContaCorrente(this.Conexao);
                cc.Pesquisar(CodigoContaCorrente);

                clsContaCorrente ultimaCC = new clsContaCorrente(this.Conexao);
                // The newest entry gives the current balance, so the reversal continues the chain
                // in which each SaldoInicial equals the previous SaldoFinal.
                ultimaCC.PesquisarUltimo(cc.CodigoCliente);

                // A reversible entry must have exactly one of Credito or Debito; entries with
                // neither or both are refused with an exception.
                if ((cc.Credito == null && cc.Debito == null) || (cc.Credito != null && cc.Debito != null))
                {
                    transacao.Rollback();
                    throw new Exception("Não é possível estornar este lançamento. Erro de conflito.");
                }

                decimal? estornoCredito = null;
                decimal? estornoDebito = null;
                // Starts from the latest balance, not from the reversed entry's own balances,
                // because other entries may have been posted since.
                decimal? saldoInicial = ultimaCC.SaldoFinal;
                decimal? saldoFinal = null;

                if (cc.Credito != null)
                {
                    // A credit reversal always lowers the balance by the credit's absolute value.
                    // A credit of 50 on a balance of 120 becomes -50, giving a final balance of
                    // 70, and a credit already stored as -50 stays -50.
                    estornoCredito = cc.Credito;
                    if (estornoCredito > 0)
                    {
                        estornoCredito = estornoCredito * multiplier;
                    }

                    saldoFinal = saldoInicial + estornoCredito;
                }
                else if (cc.Debito != null)
                {
                    // A debit reversal always raises the balance by the debit's absolute value. A
                    // debit of -30 on a balance of 70 becomes 30, giving a final balance of 100.
                    estornoDebito = cc.Debito;
                    if (estornoDebito < 0)
                    {
                        estornoDebito = estornoDebito * multiplier;
                    }

                    saldoFinal = saldoInicial + estornoDebito;
                }

                // The reversal has no order and no payment, and takes its time from the database
                // server's current_timestamp rather than from the client clock.
                objCommand.CommandText = "INSERT INTO ContaCorrente " +
                                            "(CodigoCliente, CodigoPedido, Observacao, DataHora, SaldoInicial, Credito, Debito, " +
                                            "SaldoFinal, CodigoPagamento, CodigoUsuario, CodigoContaEstornada) " +
                                            "VALUES (@CodigoCliente, NULL, @Observacao, current_timestamp, @SaldoInicial, @Credito, @Debito, " +
                                            "@SaldoFinal, NULL, @CodigoUsuario, @CodigoContaEstornada) " +
                                            "RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCliente", FbDbType.Integer).Value = cc.CodigoCliente;
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = observacaoEstorno;
                objCommand.Parameters.Add("@SaldoInicial", FbDbType.Double).Value = saldoInicial;
                
                //Inversão das operações de crédito e débito para estorno
                objCommand.Parameters.Add("@Credito", FbDbType.Double).Value = estornoDebito;
                // Following the examples above, reversing a 50 credit stores Debito -50 with
                // Credito NULL, and reversing a -30 debit stores Credito 30 with Debito NULL.
                objCommand.Parameters.Add("@Debito", FbDbType.Double).Value = estornoCredito;
                //Fim da inversão

                objCommand.Parameters.Add("@SaldoFinal", FbDbType.Double).Value = saldoFinal;
                // Links the new entry to the one it cancels. PesquisarLancamentoEstornado and
                // ListarExtrato's self-join rely on this link.
                objCommand.Parameters.Add("@CodigoContaEstornada", FbDbType.Integer).Value = cc.Codigo;
                objCommand.Parameters.Add("@CodigoUsuario", FbDbType.Integer).Value = CodigoUsuario;

                // The transaction only has to be attached before the first execution; the
                // parameters above do not depend on it.
                objCommand.Transaction = transacao;

                // After this, Codigo on this instance refers to the new reversal entry, not to the
                // entry that was reversed.
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());

                // Reuses the @SaldoFinal and @CodigoCliente parameters still in the collection to
                // store the new current balance on the customer.
                objCommand.CommandText = "UPDATE Contatos SET SaldoAtualContaCorrente=@SaldoFinal " +
                                            "WHERE Codigo=@CodigoCliente";
                objCommand.ExecuteNonQuery();

                // Only has an effect when the reversed entry was linked to a payment; otherwise
                // the reversal is committed alone.
                if (removerRecebimento)
                {
                    //Nullificar campo de pagamento na conta corrente atual e excluir recebimento da tabela de pagamentos.
                    if (cc.CodigoPagamento != null)
                    {
                        // These parameters are added to the collection still holding the INSERT's
                        // parameters, since it is not cleared here.
                        objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = cc.Codigo;
                        objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = cc.CodigoPagamento;

                        // Detaches the payment from the original entry inside the transaction,
                        // before the payment row itself is deleted further below.
                        objCommand.CommandText = "UPDATE ContaCorrente SET CodigoPagamento=NULL WHERE Codigo=@Codigo";
                        objCommand.ExecuteNonQuery();

                        //Excluir recebimento e registrar no caixa a saída do valor
                        int codPag = (int)cc.CodigoPagamento;

                        // clsPagamentos, clsCaixa and clsCaixaOperacao read on their own
                        // connections, and join this transaction before they write, so a failure
                        // rolls back the withdrawal, the register balance and the deletion too.
                        clsPagamentos pag = new clsPagamentos(this.Conexao);
                        clsCaixa caixa = new clsCaixa(this.Conexao);
                        clsCaixaOperacao caixaOp = null;

                        // Loads the payment's value and payment form, which the cash-register
                        // operation below copies.
                        pag.Pesquisar(codPag);

                        // The register steps run only when the payment was received in a cash
                        // register; the payment deletion below happens either way.
                        if (caixa.PesquisarPorCodigoPagamento(codPag))
                        {
                            //Registrar estorno no caixa caso o pagamento tenha sido feito em um caixa 
                            caixaOp = new clsCaixaOperacao(this.Conexao);
                            // Joins this instance's transaction before Inserir, so the register
                            // operation is rolled back with the reversal if a later step fails.
                            caixaOp.EntrarNaTransacao(this);
                            caixaOp.CodigoCaixa = caixa.Codigo;
                            caixaOp.CodigoFormaPagamento = pag.CodigoFormaPagamento;
                            caixaOp.DataOperacao = DateTime.Now;
                            caixaOp.Tipo = "E";
                            // Records the full payment value as ValorSaida in the register for
                            // this reversal.
                            caixaOp.ValorSaida = pag.Valor;
                            caixaOp.Observacao = string.Format("O usuário {0} estornou um pagamento de fiado/conta corrente do cliente {1} pertencente a esse caixa.", caixa.NomeUsuario, cc.CodigoCliente);

                            // DataFechamento set means the register is already closed, so its
                            // final balance must be corrected as well, and the note says so.
                            if (caixa.DataFechamento != null)
                            {
                                caixaOp.Observacao += " O valor final do caixa foi atualizado.";
                            }

                            caixaOp.Inserir();

                            //Atualizar caixa do operador caso ele esteja fechado
                            if (caixa.DataFechamento != null)
                            {
                                caixa.EntrarNaTransacao(this);
                                // A payment with a NULL Valor subtracts 0 because of
                                // GetValueOrDefault.
                                caixa.SubtrairDeSaldoFinal(caixa.Codigo, pag.Valor.GetValueOrDefault());
                            }
                        }

                        //Excluir recebimento do cliente em qualquer cenário.
                        pag.EntrarNaTransacao(this);
                        // Deleting the payment inside the transaction means a failure here also
                        // discards the reversal entry and the register changes made above.
                        pag.Excluir(codPag);
                    }
                }

                // Reached only when every step succeeded, so the reversal, the balance update and
                // any payment and register changes become visible together.
                transacao.Commit();
            }
            catch (Exception erro)
            {
                // Discards every write made under this transaction, including those made by the
                // helper objects that joined it.
                transacao.Rollback();
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                // Closes the connection opened at the start of the method, on success and failure
                // alike.
                objConn.Close();
            }
        }
    }
}
