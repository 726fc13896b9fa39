/*
 * Stores and serves the ticket-number (Senha) settings in the PedidoSenha table and gives orders
 * their next ticket number. Pesquisar and AlterarConfiguracao read and write the settings, and
 * Resetar clears the counter so numbering starts again from NumeroInicial. Incrementar picks the
 * number inside a Firebird transaction, skipping numbers still held by open orders, writes it on
 * the order and moves the counter forward. Each public method uses the connection and command
 * inherited from clsConexao. It clears the parameters and replaces the command text before
 * running, and opens and closes the connection itself.
 */
using System;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsPedidoSenha : clsConexao
    {
        public clsPedidoSenha(String conexao)
            : base(conexao)
        {
        }

        public String Utilizar { get; set; }
        public int NumeroInicial { get; set; }
        /// <summary>
        /// Null means no number has been handed out since the last reset; Inc then starts from
        /// NumeroInicial instead of adding one.
        /// </summary>
        public int? NumeroAtual { get; set; }
        public String Modulos { get; set; }
        public String Cupom { get; set; }
        public String CupomNF { get; set; }

        public void Resetar()
        {
            try
            {
                this.objCommand.Parameters.Clear();
                // The statement has no WHERE clause, so every row's counter is cleared. The next
                // Incrementar returns NumeroInicial, or the first number after it that no open
                // order holds.
                this.objCommand.CommandText = "UPDATE PedidoSenha SET NumeroAtual=null";
                this.objConn.Open();
                this.objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The new exception keeps the driver's message and carries the original as
                // InnerException; the other methods wrap errors the same way.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        public bool Pesquisar()
        {
            bool isOk = false;

            try
            {
                this.objCommand.CommandText = "SELECT * FROM PedidoSenha";
                this.objCommand.Parameters.Clear();

                this.objConn.Open();
                objReader = this.objCommand.ExecuteReader();

                // Only the first row is read. If the table is empty, the properties keep their
                // previous values and the method returns false.
                if(objReader.Read())
                {
                    Utilizar = objReader["Utilizar"].ToString();
                    NumeroInicial = Convert.ToInt32(objReader["NumeroInicial"]);
                    NumeroAtual = ReaderToNullInt32(objReader["NumeroAtual"]);
                    Modulos = objReader["Modulos"].ToString();
                    Cupom = objReader["Cupom"].ToString();
                    CupomNF = objReader["CupomNF"].ToString();

                    isOk = true;
                }

                objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }

            return isOk;
        }

        public int? ObterNumeroAtual()
        {
            int? numero = null;

            try
            {
                this.objCommand.Parameters.Clear();
                this.objCommand.CommandText = "SELECT NumeroAtual FROM PedidoSenha";

                this.objConn.Open();
                objReader = this.objCommand.ExecuteReader();
                objReader.Read();
                // The result is null when the counter has been reset and no number has been issued
                // since.
                numero = ReaderToNullInt32(objReader["NumeroAtual"]);
                objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }

            return numero;
        }
        
        public void AlterarConfiguracao()
        {
            try
            {
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.AddWithValue("@Utilizar", Utilizar);
                this.objCommand.Parameters.AddWithValue("@NumeroInicial", NumeroInicial);
                this.objCommand.Parameters.AddWithValue("@Modulos", Modulos);
                this.objCommand.Parameters.AddWithValue("@Cupom", Cupom);
                this.objCommand.Parameters.AddWithValue("@CupomNF", CupomNF);
                // NumeroAtual is not written, so the counter keeps its place. A changed
                // NumeroInicial only takes effect once Resetar has cleared the counter.
                this.objCommand.CommandText = "UPDATE PedidoSenha SET Utilizar=@Utilizar, NumeroInicial=@NumeroInicial, Modulos=@Modulos, Cupom=@Cupom, CupomNF=@CupomNF";

                this.objConn.Open();
                this.objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        public int Incrementar(int codigoPedido)
        {
            try
            {
                // Pesquisar opens and closes the connection by itself, so it must finish before
                // the connection is opened again on the next line.
                this.Pesquisar();
                this.objConn.Open();
                // Wait makes the row lock taken below block until the other transaction ends,
                // instead of failing at once. ReadCommitted lets the reads below see what other
                // callers have committed.
                var trans = this.objConn.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.ReadCommitted | FbTransactionBehavior.RecVersion | FbTransactionBehavior.Wait });

                try
                {
                    this.objCommand.Transaction = trans;
                    this.objCommand.Parameters.Clear();
                    // Touching the settings row locks it, so concurrent callers choose their number
                    // one at a time: a second caller waits here and, once the first commits, fails
                    // with a conflict and starts again below.
                    this.objCommand.CommandText = "UPDATE PedidoSenha SET NumeroAtual=NumeroAtual";
                    this.objCommand.ExecuteNonQuery();

                    // The values are read again inside the lock, because the ones loaded by
                    // Pesquisar may already be out of date.
                    this.objCommand.CommandText = "SELECT NumeroInicial, NumeroAtual FROM PedidoSenha";
                    objReader = this.objCommand.ExecuteReader();
                    if (objReader.Read())
                    {
                        NumeroInicial = Convert.ToInt32(objReader["NumeroInicial"]);
                        NumeroAtual = ReaderToNullInt32(objReader["NumeroAtual"]);
                    }
                    objReader.Close();

                    // For example, with NumeroInicial 1 and NumeroAtual 41, Inc gives 42. If open
                    // orders hold 42 and 43, the loop stops at 44.
                    int num = this.Inc();

                    while (this.EstaAberto(num))
                        num = this.Inc(num);

                    this.objCommand.Parameters.Clear();
                    this.objCommand.Parameters.AddWithValue("@CodigoPedido", codigoPedido);
                    this.objCommand.Parameters.AddWithValue("@Senha", num);
                    // The Senha IS NULL condition keeps the number an order already has. In that
                    // case no row changes, the counter is not moved, and num is still returned.
                    this.objCommand.CommandText = "UPDATE Pedidos SET Senha=@Senha WHERE Codigo=@CodigoPedido AND Senha IS NULL";

                    if (this.objCommand.ExecuteNonQuery() > 0)
                    {
                        this.objCommand.Parameters.Clear();
                        this.objCommand.Parameters.AddWithValue("@NumeroAtual", num);
                        this.objCommand.CommandText = "UPDATE PedidoSenha SET NumeroAtual=@NumeroAtual";
                        this.objCommand.ExecuteNonQuery();
                    }

                    trans.Commit();

                    return num;
                }
                catch (Exception ex)
                {
                    // Rolling back releases the row lock, so a waiting caller can go on.
                    trans.Rollback();
                    throw new Exception(ex.Message, ex);
                }
                finally
                {
                    this.objConn.Close();
                }
            }
            catch (Exception ex) when ((ex.InnerException as FbException)?.ErrorCode == 335544336)
            {
                // The inner catch wraps the driver error, so the FbException sits in
                // InnerException. When its code matches, the whole call runs again with a fresh
                // Pesquisar and a new transaction.
                return this.Incrementar(codigoPedido);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
           
        }

        private int Inc()
        {
            // The counter's next value: NumeroInicial after a reset, otherwise the last number
            // issued plus one.
            return NumeroAtual == null ? NumeroInicial : NumeroAtual.Value + 1;
        }

        private int Inc(int ini)
        {
            return ini + 1;
        }

        /// <summary>
        /// Open means neither closed nor deleted. Runs on the connection and transaction already
        /// opened by Incrementar.
        /// </summary>
        private bool EstaAberto(int numero)
        {
            bool aberto = false;

            try
            {
                this.objCommand.CommandText = "SELECT Codigo FROM Pedidos WHERE DataFechamento IS NULL AND DataDelete IS NULL AND Senha=@Senha";
                
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.AddWithValue("@Senha", numero);
                
                // objCommand still carries the transaction that Incrementar assigned, so this
                // query sees that transaction's state.
                objReader = this.objCommand.ExecuteReader();

                if(objReader.Read())
                {
                    // Any one matching order is enough to count the number as taken.
                    aberto = true;
                }
                
                objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return aberto;
        }
    }
}
