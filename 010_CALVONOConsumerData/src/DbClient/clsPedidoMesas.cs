/*
 * Links orders to table numbers through the PedidoMesas table: it adds a link, removes one or all
 * links of an order, and lists the numbers of an order or those held by orders still open. Each
 * method opens and closes the inherited connection on its own, or lets DataAdapter.Fill do so, and
 * wraps failures in a plain Exception that keeps the original as InnerException.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsPedidoMesas : clsConexao
    {
        public clsPedidoMesas(string conexao) : base(conexao)
        {
        }

        public int CodigoPedido { get; set; }

        public int Numero { get; set; }

        public void Inserir()
        {
            try
            {
                // The insert names no columns, so it relies on PedidoMesas having exactly
                // CodigoPedido and Numero as its columns, in that order.
                objCommand.CommandText = @"INSERT INTO PedidoMesas VALUES (@CodigoPedido, @Numero)";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = this.CodigoPedido;
                objCommand.Parameters.Add("@Numero", FbDbType.Integer).Value = this.Numero;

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
        /// With a null numero, every number linked to the order is deleted. Otherwise only that one
        /// link is deleted, by appending a second condition and its parameter to the same command.
        /// </summary>
        public void Excluir(int codigoPedido, int? numero)
        {
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objCommand.CommandText = @"DELETE FROM PedidoMesas WHERE CodigoPedido = @CodigoPedido";
                if (numero != null)
                {
                    objCommand.CommandText = objCommand.CommandText + @" AND Numero = @Numero";
                    objCommand.Parameters.Add("@Numero", FbDbType.Integer).Value = numero;
                }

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

        public DataTable ListarTodos(int codigoPedido)
        {
            DataTable vTabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objCommand.CommandText = @"SELECT * FROM PedidoMesas WHERE CodigoPedido = @CodigoPedido ORDER BY Numero";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(vTabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return vTabela;
        }

        /// <summary>
        /// Lists the numbers in use by open orders, meaning those with no DataFechamento. Only
        /// orders with a positive Numero are included, so orders numbered -2, -1 or 0 never appear
        /// here. Rows are sorted by order and then by number.
        /// </summary>
        public DataTable ListarTodosEmUso()
        {
            DataTable vTabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = @"SELECT Pedidos.Codigo AS CodigoPedido, PedidoMesas.Numero FROM Pedidos JOIN PedidoMesas ON Pedidos.Codigo = PedidoMesas.CodigoPedido WHERE Pedidos.DataFechamento IS NULL AND Pedidos.Numero > 0 ORDER BY Codigo, PedidoMesas.Numero";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(vTabela);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return vTabela;
        }
    }
}
