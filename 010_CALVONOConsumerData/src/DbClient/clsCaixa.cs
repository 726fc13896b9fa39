/*
 * Reads and writes cash-register sessions in the Caixa table, holding one session's columns in
 * properties that each call either sends as parameters or fills from the first row read. Most
 * database methods reuse the inherited command, connection, reader and adapter in the same way:
 * reset CommandText and parameters, open the connection, run, close it in finally, and rethrow
 * failures wrapped in a new Exception. Inserir opens a session and stores the generated Codigo,
 * and FecharCaixa stamps a session closed and clears the shared open-session code. ListarTodos and
 * CriarDataTableMovimentacao build the tables used for listing sessions and for one session's
 * movements.
 */
using Consumer.Resources.App.Data;
using System;
using System.Data;
using System.Data.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsCaixa : clsConexao
    {      
        public clsCaixa(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public int CodigoUsuario { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
        public decimal SaldoInicial { get; set; }
        public decimal? SaldoFinal { get; set; }
        public string Observacao { get; set; }

        /// <summary>
        /// Derived only from Codigo and DataFechamento. A positive Codigo with no closing date is
        /// open, and a positive Codigo with one is closed. Codigo 0, as on a fresh object, or a
        /// negative Codigo gives the not-started text. All three texts come from the CaixaRes
        /// resources.
        /// </summary>
        public string StatusCaixa
        {
            get
            {
                if (this.Codigo > 0 && !this.DataFechamento.HasValue)
                {
                    return CaixaRes.StatusCaixaAberto;
                }
                else if (this.Codigo > 0 && this.DataFechamento.HasValue)
                {
                    return CaixaRes.StatusCaixaFechado;
                }
                else
                {
                    return CaixaRes.StatusCaixaNaoIniciado;
                }               
            }
        }

        public string NomeUsuario { get; set; }
        /// <summary>
        /// Filled by Pesquisar, which falls back to SaldoFinal when the stored column is NULL;
        /// PesquisarPorCodigoPagamento and PesquisarCaixaAberto leave it as it was.
        /// </summary>
        public decimal? SaldoFinalInformado { get; set; }

        /// <summary>
        /// Creates a session with DataFechamento and SaldoFinal forced to NULL, so the new row
        /// counts as open. RETURNING Codigo makes ExecuteScalar yield the generated key, which is
        /// stored in Codigo and turns StatusCaixa to open.
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = "INSERT INTO Caixa (CodigoUsuario, DataAbertura, DataFechamento, SaldoInicial, SaldoFinal, Observacao) VALUES (@CodigoUsuario, @DataAbertura, NULL, @SaldoInicial, NULL, @Observacao) RETURNING Codigo";

                // Parameters are cleared first because the same command object is reused by every
                // query method of this instance.
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoUsuario", CodigoUsuario);
                objCommand.Parameters.AddWithValue("@DataAbertura", DataAbertura);
                objCommand.Parameters.AddWithValue("@SaldoInicial", SaldoInicial);
                objCommand.Parameters.AddWithValue("@Observacao", Observacao);

                objConn.Open();
                this.Codigo = Convert.ToInt32(objCommand.ExecuteScalar());

            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception with the same message, and the provider's
                // exception stays reachable as InnerException.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Only SaldoInicial and Observacao are written; the user, opening date and closing fields
        /// keep their stored values.
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText = "UPDATE Caixa SET SaldoInicial=@SaldoInicial, Observacao=@Observacao WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@SaldoInicial", SaldoInicial);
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
        /// Closes the session given by codigo, not this object's Codigo, and uses the server clock
        /// for DataFechamento. This object's properties are not refreshed, so call Pesquisar
        /// afterwards to see the closed state.
        /// </summary>
        public void FecharCaixa(int codigo, decimal saldoFinal, decimal? saldoFinalInformado = null)
        {
            try
            {
                objCommand.CommandText = "UPDATE Caixa SET DataFechamento=CURRENT_TIMESTAMP, SaldoFinal=@SaldoFinal, SALDOFINALINFORMADO=@SALDOFINALINFORMADO WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@SaldoFinal", saldoFinal);
                // Pesquisar and ListarTodos fall back to SaldoFinal wherever this column is NULL.
                objCommand.Parameters.AddWithValue("@SALDOFINALINFORMADO", saldoFinalInformado);
                objCommand.Parameters.AddWithValue("@Codigo", codigo);

                objConn.Open();
                objCommand.ExecuteNonQuery();

                // Reset only after the update ran without an exception, so a failed close leaves
                // the shared open-session code in place.
                CALVONO.Common.clsParametros.CodigoCaixaAberto = null;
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
        /// Decreases the stored SaldoFinal in place. Math.Abs makes the sign of valor irrelevant,
        /// so both 30 and -30 subtract 30, turning 500 into 470.
        /// </summary>
        public void SubtrairDeSaldoFinal(int codigo, decimal valor)
        {
            try
            {
                objCommand.CommandText = "UPDATE Caixa SET SaldoFinal= SaldoFinal - @Valor WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Valor", Math.Abs(valor));
                objCommand.Parameters.AddWithValue("@Codigo", codigo);

                // When the command carries a transaction, the connection is not opened here.
                if (objCommand.Transaction == null) objConn.Open();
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
        /// Loads the session with the given code, joined through Usuarios to Contatos to get the
        /// user's name. It returns false and leaves the properties unchanged when no row comes
        /// back, which includes sessions whose user or contact row is missing, because the joins
        /// are INNER.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool retorno = false;

            try
            {

                objCommand.CommandText = "SELECT Caixa.*, Contatos.Nome AS NomeUsuario FROM Caixa " +
                                           "INNER JOIN Usuarios ON Caixa.CodigoUsuario = Usuarios.Codigo " +
                                               "INNER JOIN Contatos ON Usuarios.CodigoContato = Contatos.Codigo " +
                                               "WHERE Caixa.Codigo=@Codigo ";


                objCommand.Parameters.Clear();

                objCommand.Parameters.AddWithValue("@Codigo", codigo);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())

                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoUsuario = Convert.ToInt32(objReader["CodigoUsuario"]);
                    DataAbertura = Convert.ToDateTime(objReader["DataAbertura"]);
                    DataFechamento = ReaderToNullDateTime(objReader["DataFechamento"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    SaldoFinal = ReaderToNullDecimal(objReader["SaldoFinal"]);
                    Observacao = objReader["Observacao"].ToString();
                    NomeUsuario = objReader["NomeUsuario"].ToString();
                    SaldoFinalInformado = ReaderToNullDecimal(objReader["SaldoFinalInformado"]);

                    if (!SaldoFinalInformado.HasValue)
                    {
                        // A session closed without an informed balance reports the computed
                        // SaldoFinal instead; a NULL informed value with a final balance of 470
                        // gives 470 for both.
                        SaldoFinalInformado = SaldoFinal;
                    }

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
        /// Finds the session that a payment belongs to by joining Pagamentos on CodigoCaixa. It
        /// fills the same fields as Pesquisar except SaldoFinalInformado, which keeps whatever
        /// value it had.
        /// </summary>
        public bool PesquisarPorCodigoPagamento(int codigoPagamento)
        {
            bool retorno = false;

            try
            {

                objCommand.CommandText = "SELECT Caixa.*, Contatos.Nome AS NomeUsuario FROM Caixa " +
                                           "INNER JOIN Usuarios ON Caixa.CodigoUsuario = Usuarios.Codigo " +
                                               "INNER JOIN Contatos ON Usuarios.CodigoContato = Contatos.Codigo " +
                                               "INNER JOIN Pagamentos ON Pagamentos.CodigoCaixa = Caixa.Codigo " +
                                               "WHERE Pagamentos.Codigo=@Codigo ";


                objCommand.Parameters.Clear();

                objCommand.Parameters.AddWithValue("@Codigo", codigoPagamento);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())

                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoUsuario = Convert.ToInt32(objReader["CodigoUsuario"]);
                    DataAbertura = Convert.ToDateTime(objReader["DataAbertura"]);
                    DataFechamento = ReaderToNullDateTime(objReader["DataFechamento"]);
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    SaldoFinal = ReaderToNullDecimal(objReader["SaldoFinal"]);
                    Observacao = objReader["Observacao"].ToString();
                    NomeUsuario = objReader["NomeUsuario"].ToString();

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
        /// Checks only DataFechamento for one code. An unknown code returns false just like a
        /// closed session, so false does not prove that the session exists. No properties are
        /// changed.
        /// </summary>
        public bool EstaAberto(int codigo)
        {
            bool retorno = false;

            try
            {

                objCommand.CommandText = "SELECT DataFechamento FROM Caixa WHERE Codigo=@Codigo ";


                objCommand.Parameters.Clear();

                objCommand.Parameters.AddWithValue("@Codigo", codigo);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())

                {
                    DateTime? dataFechamento = ReaderToNullDateTime(objReader["DataFechamento"]);

                    if (!dataFechamento.HasValue)
                    {
                        retorno = true;
                    }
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
        /// Finds an open session for a user; if several are open, the first row the database
        /// returns wins, because the query has no ORDER BY. The closing fields are set to null
        /// directly because the WHERE clause guarantees they are NULL, and NomeUsuario is not
        /// filled.
        /// </summary>
        public bool PesquisarCaixaAberto(int codigoUsuario)
        {
            bool retorno = false;

            try
            {

                objCommand.CommandText = "SELECT * FROM Caixa WHERE CodigoUsuario=@CodigoUsuario AND DataFechamento IS NULL";


                objCommand.Parameters.Clear();

                objCommand.Parameters.AddWithValue("@CodigoUsuario", codigoUsuario);

                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())

                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoUsuario = Convert.ToInt32(objReader["CodigoUsuario"]);
                    DataAbertura = Convert.ToDateTime(objReader["DataAbertura"]);
                    DataFechamento = null;
                    SaldoInicial = Convert.ToDecimal(objReader["SaldoInicial"]);
                    SaldoFinal = null;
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
        /// Lists sessions with the user's login, contact name, text status and per-session
        /// operation totals, newest Codigo first. A codigoUsuario of 0 or less lists all users, and
        /// a limit of 0 or less returns every row. The opening-date filter applies only when both
        /// dates are given.
        /// </summary>
        public DataTable ListarTodos(int codigoUsuario, int limit, DateTime? dataAberturaIni, DateTime? dataAberturaFim)
        {

            DataTable dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();

                string StrSql_Limit = "";

                if (limit > 0)
                {
                    // A limit of 50 yields "select FIRST 50 cx.Codigo, ...", which restricts the
                    // result to 50 rows.
                    StrSql_Limit = "FIRST " + limit.ToString();
                }

                // ENTRADAACRESCIMO sums VALORENTRADA over type A operations, and SAIDADESPESA and
                // SAIDASANGRIA sum VALORSAIDA over types D and S. COALESCE turns a session with no
                // such rows into 0 rather than NULL. SALDOFINALINFORMADO uses the same SaldoFinal
                // fallback as Pesquisar.
                objCommand.CommandText =
                              "select " + StrSql_Limit + @"
  cx.Codigo, 
  cx.CodigoUsuario, 
  cx.DataAbertura,
  cx.DataFechamento, 
  cx.SaldoInicial,
  cx.SaldoFinal, 
  cx.Observacao,
  COALESCE(cx.SALDOFINALINFORMADO, cx.SaldoFinal) AS SALDOFINALINFORMADO,
  usu.Login,
  con.Nome,
  TRIM(CASE WHEN cx.DataFechamento IS NULL THEN 'Aberto' ELSE 'Fechado' END) AS STATUSCAIXA,
  (
    select 
      coalesce(sum(VALORENTRADA), 0) 
    from CAIXAOPERACAO cxo
    where 
      cxo.CODIGOCAIXA = cx.CODIGO and
      cxo.TIPO = 'A'
  ) as ENTRADAACRESCIMO,
  (
    select 
      coalesce(sum(VALORSAIDA), 0) 
    from CAIXAOPERACAO cxo
    where 
      cxo.CODIGOCAIXA = cx.CODIGO and
      cxo.TIPO = 'D'
  ) as SAIDADESPESA,
  (
    select 
      coalesce(sum(VALORSAIDA), 0) 
    from CAIXAOPERACAO cxo
    where 
      cxo.CODIGOCAIXA = cx.CODIGO and
      cxo.TIPO = 'S'
  ) as SAIDASANGRIA
from CAIXA cx
inner join Usuarios usu on usu.Codigo = cx.CodigoUsuario 
inner join Contatos con on con.Codigo = usu.CodigoContato ";

                // Records whether a WHERE was already appended, so that the date condition is
                // joined with "and" rather than starting a second WHERE.
                bool possuiWhere = false;

                if (codigoUsuario > 0)
                {
                    objCommand.CommandText += "where cx.CodigoUsuario = @CodigoUsuario ";
                    objCommand.Parameters.AddWithValue("@CodigoUsuario", codigoUsuario);
                    possuiWhere = true;
                }

                if (dataAberturaIni.HasValue && dataAberturaFim.HasValue)
                {
                    if (possuiWhere)
                    {
                        objCommand.CommandText += "and ";
                    }
                    else
                    {
                        objCommand.CommandText += "where ";
                    }


                    objCommand.CommandText += "  cx.DataAbertura between @DataAberturaIni AND @DataAberturaFim ";
                    objCommand.Parameters.AddWithValue("@DataAberturaIni", dataAberturaIni.Value.Date);
                    // The range covers whole days: the start is moved to midnight and the end to
                    // 23:59 of its day. Equal start and end dates therefore select that single day
                    // up to 23:59.
                    objCommand.Parameters.AddWithValue("@DataAberturaFim", dataAberturaFim.Value.Date.AddHours(23).AddMinutes(59));

                }

                objCommand.CommandText += "order by cx.Codigo desc ";

                // There is no explicit Open here, because DbDataAdapter.Fill opens a closed
                // connection itself and closes it again afterwards.
                objAdapter.SelectCommand = objCommand;


                objAdapter.Fill(dt);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dt;
        }

        /// <summary>
        /// Builds the movements table whose column names match the aliases selected by
        /// clsCaixaOperacao.ListarTodosPorCaixa, so that method can fill operation rows into it.
        /// The table starts with one row for the opening balance.
        /// </summary>
        public DataTable CriarDataTableMovimentacao(System.DateTime dataAbertura, decimal saldoInicial,
            string dinheiro)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("DataHora", typeof(DateTime));
            dt.Columns.Add("Tipo", typeof(string));
            dt.Columns.Add("DataDeletePagamento", typeof(DateTime));
            dt.Columns.Add("DataDeletePedido", typeof(DateTime));
            dt.Columns.Add("Descricao", typeof(string));
            dt.Columns.Add("Entrada", typeof(decimal));
            dt.Columns.Add("Saida", typeof(decimal));
            dt.Columns.Add("FormaPagamento", typeof(string));
            dt.Columns.Add("CodigoPedido", typeof(int));
            dt.Columns.Add("CodigoCaixaOperacao", typeof(int));
            dt.Columns.Add("CodigoFormaPagamento", typeof(int));
            dt.Columns.Add("Observacao", typeof(string));
            // The seed row carries the opening time, an empty Tipo, the CaixaRes.SaldoInicial
            // label as Descricao, saldoInicial as Entrada, dinheiro as FormaPagamento and 0 as
            // CodigoFormaPagamento. Saida and the order and operation codes stay null.
            dt.Rows.Add(dataAbertura, "", null, null, CaixaRes.SaldoInicial, Convert.ToDecimal(saldoInicial), null, dinheiro, null, null, 0);

            return dt;
        }

    }
}
