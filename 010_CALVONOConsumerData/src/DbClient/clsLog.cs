/*
 * Soft-deletes orders and order items, writes an audit row for each deletion and lists those audit
 * rows for reports. Each deletion method runs a check through clsPedidos. Inside one Firebird
 * transaction it sets DataDelete and inserts into Log, then commits. Only after that commit does
 * it return quantities to stock through clsProdutos, outside the transaction. The properties
 * Codigo, CodigoPedido, CodigoItemPedido, CodigoUsuarioLogin, CodigoUsuarioAdmin and Motivo must
 * be set before a call. The inherited objConn, objCommand and objAdapter are shared by every
 * method, so each method clears the parameters before reusing the command.
 */
using FirebirdSql.Data.FirebirdClient;
using static CALVONO.Common.Helper;
using System;
using System.Collections.Generic;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// Classe para controle de Log, Salvar, Alterar, Excluir, Pesquisar e Listar gerais
    /// </summary>
    public class clsLog : clsConexao
    {
        /// <summary>
        /// Fixed reason text for automatic deletions; when placed in Motivo it is stored in
        /// Log.Motivo like any typed reason.
        /// </summary>
        public const string MotivoExclusaoAutomatica = "Pedido excluído automaticamente: a opção 'Remover automaticamente pedidos sem consumo' estava ativada no momento da exclusão.";

        /// <summary>
        /// The connection string goes to clsConexao and is read back through Conexao to build the
        /// helper classes used below.
        /// </summary>
        public clsLog(string conexao) : base(conexao) 
        { }

        /// <summary>
        /// Set from the RETURNING Codigo of the Log insert in ExcluirPedido, ExcluirItemPedido and
        /// RegistrarLogPedido.
        /// </summary>
        public int Codigo { get; set; }
        /// <summary>
        /// Both deletion methods read CodigoPedido.Value for the order check, so it must hold a
        /// value before ExcluirItemPedido is called too. Otherwise Nullable throws
        /// InvalidOperationException, which the catch wraps.
        /// </summary>
        public int? CodigoPedido { get; set; }
        public int? CodigoItemPedido { get; set; }
        public int CodigoUsuarioLogin { get; set; }
        public int CodigoUsuarioAdmin { get; set; }
        public string Motivo { get; set; }

        /// <summary>
        /// Excluir o pedido: define DataDelete, registra o log e devolve os itens ao estoque
        /// </summary>
        public void ExcluirPedido(List<clsItensPedido> lstDevolverEstoque, bool pedidoFinalizado)
        {
            // Set only on paths that end in a rethrow, so when execution gets past the finally
            // block the flag is still false.
            bool falha = false;
            objConn.Open();
            FbTransaction trans = objConn.BeginTransaction();
            try
            {
                // A finalized order skips the VeficaPedido check entirely; for an open order, any
                // non-empty text it returns is raised as the error message.
                if (!pedidoFinalizado)
                {
                    clsPedidos clsPedidos = new clsPedidos(Conexao);
                    string vefPedido = clsPedidos.VeficaPedido(CodigoPedido.Value, null, true);
                    if (vefPedido != "")
                    {
                        falha = true;
                        throw new Exception(vefPedido);
                    }
                }
                
                // The command must be enlisted in the transaction before executing, or the update
                // and insert would run outside the commit/rollback below.
                objCommand.Transaction = trans;
                objCommand.Parameters.Clear();
                // This parameter is not cleared before the Log insert, so the same @CodigoPedido
                // value feeds both statements; adding the next three parameters without Clear is
                // what lets the insert see it.
                objCommand.Parameters.AddWithValue("@CodigoPedido", CodigoPedido);
                objCommand.CommandText = "UPDATE Pedidos SET DataDelete = current_timestamp WHERE Codigo=@CodigoPedido";
                objCommand.ExecuteNonQuery();

                objCommand.Parameters.AddWithValue("@CodigoUsuarioLogin", CodigoUsuarioLogin);
                objCommand.Parameters.AddWithValue("@CodigoUsuarioAdmin", CodigoUsuarioAdmin);
                objCommand.Parameters.AddWithValue("@Motivo", Motivo );
                objCommand.CommandText = "INSERT INTO Log (CodigoPedido, CodigoItemPedido, CodigoUsuarioLogin, CodigoUsuarioAdmin, Motivo) VALUES (@CodigoPedido, NULL, @CodigoUsuarioLogin, @CodigoUsuarioAdmin, @Motivo) RETURNING Codigo";
                // RETURNING Codigo makes ExecuteScalar return the new Log key, converted to int
                // and kept in Codigo.
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
                // The DataDelete update and the Log row become visible together; on any earlier
                // failure neither is kept.
                trans.Commit();
            }
            catch (Exception ex)
            {   
                // Rollback undoes the DataDelete update if the Log insert failed after it; the
                // exception is rethrown with the original as InnerException.
                falha = true;
                trans.Rollback();
                throw new Exception(ex.Message, ex);
            }
            finally {
                // Closing here happens on both success and failure, and before the stock step,
                // which uses its own clsProdutos connection.
                objConn.Close();
            }

            // Stock return runs after the deletion is committed. If AlterarEstoque throws partway
            // through the list, the order stays deleted and logged, and earlier items keep their
            // returned stock.
            if (!falha)
            {
                try
                {
                    // A null list means no stock is returned; an empty list does the same with no
                    // calls.
                    if (lstDevolverEstoque != null)
                    {
                        foreach (var item in lstDevolverEstoque)
                        {
                            clsProdutos clsProdutos = new clsProdutos(this.Conexao);
                            // Each item adds its quantity back with an Entrar movement; Quantidade
                            // is cast to int, so a fractional amount such as 2.5 enters as 2.
                            clsProdutos.AlterarEstoque(
                                item.CodigoProduto, 
                                (int)item.Quantidade,
                                clsProdutos.MovimentoEstoque.Entrar, 
                                "Correção - Exclusão de Pedido", 
                                "",
                                CodigoUsuarioLogin
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex);
                }                
            }
        }

        /// <summary>
        /// Excluir o item de um pedido muda DataDelete
        /// </summary>
        public void ExcluirItemPedido(clsItensPedido itemDevolverEstoque)
        {
            // Same pattern as ExcluirPedido, but the order check always runs, because there is no
            // finalized-order flag here.
            bool falha = false;
            objConn.Open();
            FbTransaction trans = objConn.BeginTransaction();
            
            try
            {
                clsPedidos clsPedidos = new clsPedidos(Conexao);
                // The check is made on the parent order in CodigoPedido, not on the item, so
                // CodigoPedido must name the order that owns CodigoItemPedido.
                string vefPedido = clsPedidos.VeficaPedido(CodigoPedido.Value, null, true);
                if (vefPedido != "")
                {
                    falha = true;
                    throw new Exception(vefPedido);
                }

                objCommand.Transaction = trans;
                objCommand.Parameters.Clear();
                // This parameter stays on the command and is reused by the Log insert, whose row
                // stores NULL for CodigoPedido and only the item key.
                objCommand.Parameters.AddWithValue("@CodigoItemPedido", CodigoItemPedido);
                objCommand.CommandText = "UPDATE ItensPedido SET DataDelete = current_timestamp WHERE Codigo=@CodigoItemPedido";
                objCommand.ExecuteNonQuery();


                objCommand.Parameters.AddWithValue("@CodigoUsuarioLogin", CodigoUsuarioLogin);
                objCommand.Parameters.AddWithValue("@CodigoUsuarioAdmin", CodigoUsuarioAdmin);
                objCommand.Parameters.AddWithValue("@Motivo", Motivo);
                objCommand.CommandText = "INSERT INTO Log (CodigoPedido, CodigoItemPedido, CodigoUsuarioLogin, CodigoUsuarioAdmin, Motivo) VALUES (NULL, @CodigoItemPedido, @CodigoUsuarioLogin, @CodigoUsuarioAdmin, @Motivo) RETURNING Codigo";
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
                // Commit covers both the item DataDelete update and the Log row.
                trans.Commit();

            }
            catch (Exception ex)
            {                
                falha = true;
                trans.Rollback();
                // The transaction is rolled back before rethrowing, so a failed insert leaves the
                // item undeleted.
                throw new Exception(ex.Message, ex);
            }
            finally{
                objConn.Close();
            }


            if (!falha)
            {
                try
                {
                    // Only one item is returned to stock, with the same int truncation of
                    // Quantidade as in ExcluirPedido; null skips this step.
                    if (itemDevolverEstoque != null)
                    {
                        clsProdutos clsProdutos = new clsProdutos(this.Conexao);
                        clsProdutos.AlterarEstoque(
                            itemDevolverEstoque.CodigoProduto,
                            (int)itemDevolverEstoque.Quantidade,
                            clsProdutos.MovimentoEstoque.Entrar,
                            "Correção - Exclusão de Item",
                            "",
                            CodigoUsuarioLogin
                        );
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Registrar o log de exclusão de um pedido
        /// </summary>
        public bool RegistrarLogPedido()
        {
            // Writes only a Log row with CodigoPedido and an explicit DataHoraOperacao; it neither
            // sets DataDelete nor touches stock, and it uses no transaction.
            bool retorno = false;
            try
            {
                objConn.Open();
                objCommand.CommandText = "INSERT INTO Log (CodigoPedido, CodigoItemPedido, CodigoUsuarioLogin, CodigoUsuarioAdmin, DataHoraOperacao, Motivo) VALUES (@CodigoPedido, NULL, @CodigoUsuarioLogin, @CodigoUsuarioAdmin, current_timestamp, @Motivo) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@CodigoPedido", CodigoPedido);
                objCommand.Parameters.AddWithValue("@CodigoUsuarioLogin", CodigoUsuarioLogin);
                objCommand.Parameters.AddWithValue("@CodigoUsuarioAdmin", CodigoUsuarioAdmin);
                objCommand.Parameters.AddWithValue("@Motivo", Motivo);
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
                // The method either returns true or throws, so callers never receive false.
                retorno = true;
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
        /// Listar todos registros de log do pedido 
        /// </summary>
        public DataTable ListarLogPedidos(DateTime dataInicial, DateTime dataFinal)
        {
            // Fill opens and closes the connection itself when it is closed, which is why no Open
            // call appears here.
            DataTable dtTabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@dIni", dataInicial);
                objCommand.Parameters.AddWithValue("@dFim", dataFinal);                

                // The range is inclusive on both ends and a row matches if either the order's
                // DataDelete or the log time falls in it. DATADELETE falls back to the log time
                // when the order has none. Inner joins drop log rows whose login or admin user is
                // not in USUARIOS. TIPO maps Numero -2, -1 and 0 to Caixa, Balcao and Delivery;
                // any other number becomes Mesa/Comanda.
                objCommand.CommandText =
                       "SELECT " +
                       "  p.CODIGO, " +
                       "  p.DATAABERTURA,  " +
                       "  p.DATAFECHAMENTO," +
                       "  p.NUMERO,  " +
                       "  coalesce(p.DATADELETE, l.DataHoraOperacao) as DATADELETE,  " +
                       "  u1.LOGIN LOGINUSUARIO," +
                       "  u2.LOGIN LOGINADMIN," +
                       "  l.MOTIVO," +
                       "       CASE " +
                       "         WHEN p.Numero = -2 THEN 'Caixa' " +
                       "          WHEN p.Numero = -1 THEN 'Balcao' " +
                       "          WHEN p.Numero = 0  THEN 'Delivery' " +
                       "          ELSE 'Mesa/Comanda' " +
                       "      END AS TIPO" +
                       " FROM PEDIDOS p" +
                       " inner join LOG l on p.CODIGO = l.CODIGOPEDIDO" +
                       " inner join USUARIOS u1 on l.CODIGOUSUARIOLOGIN = u1.CODIGO" +
                       " inner join USUARIOS u2 on l.CODIGOUSUARIOADMIN = u2.CODIGO" +
                       " WHERE" +
                       "   p.DATADELETE BETWEEN @dIni AND @dFim or " +
                       "   l.DataHoraOperacao BETWEEN @dIni AND @dFim " +
                       "ORDER BY l.CODIGO DESC";
 
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtTabela);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }

        /// <summary>
        /// Listar todos os itens excluídos do pedido 
        /// </summary>
        public DataTable ListarLogItensPedidos(DateTime dataInicial, DateTime dataFinal)
        {
            DataTable dtTabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@dIni", dataInicial);
                objCommand.Parameters.AddWithValue("@dFim", dataFinal);

                // The first branch joins the product directly through i.CODIGOPRODUTO, and the
                // second reaches it through PRODUTODETALHE. UNION merges both and drops identical
                // rows. SUBTOTAL is Quantidade × ValorUnitario, for example 3 × 4.50 = 13.5000.
                // The collaborator name comes from the item, else from the order, else 'Nao
                // Informado'.
                objCommand.CommandText =
                    @"SELECT * FROM
(SELECT i.CODIGO, i.CODIGOPEDIDO, p.DATAABERTURA, p.DATAFECHAMENTO, i.DATADELETE, pr.NOME, i.QUANTIDADE, i.VALORUNITARIO, i.DETALHES, 
   u1.LOGIN LOGINUSUARIO, u2.LOGIN LOGINADMIN, l.MOTIVO, i.CODIGOPRODUTODETALHE,
   CAST(i.Quantidade * i.ValorUnitario AS DECIMAL(16, 4)) SUBTOTAL, 
   COALESCE(c1.Nome, COALESCE(c2.Nome, 'Nao Informado')) AS NOMECOLABORADOR 
FROM ITENSPEDIDO i 
   inner join LOG l on i.CODIGO = l.CODIGOITEMPEDIDO
   inner join PEDIDOS p ON i.CODIGOPEDIDO = p.CODIGO
   inner join PRODUTOS pr on pr.CODIGO = i.CODIGOPRODUTO 
   inner join USUARIOS u1 on l.CODIGOUSUARIOLOGIN = u1.CODIGO 
   inner join USUARIOS u2 on l.CODIGOUSUARIOADMIN = u2.CODIGO 
   LEFT JOIN Contatos c1 ON c1.Codigo = i.CodigoColaborador
  LEFT JOIN Contatos c2 ON c2.Codigo = p.CodigoColaborador 
WHERE i.DATADELETE BETWEEN @dIni AND @dFim 

UNION

SELECT i.CODIGO, i.CODIGOPEDIDO, p.DATAABERTURA, p.DATAFECHAMENTO, i.DATADELETE, pr.NOME, i.QUANTIDADE, i.VALORUNITARIO, i.DETALHES, 
   u1.LOGIN LOGINUSUARIO, u2.LOGIN LOGINADMIN, l.MOTIVO, i.CODIGOPRODUTODETALHE,
   CAST(i.Quantidade * i.ValorUnitario AS DECIMAL(16, 4)) SUBTOTAL, 
   COALESCE(c1.Nome, COALESCE(c2.Nome, 'Nao Informado')) AS NOMECOLABORADOR 
FROM ITENSPEDIDO i 
   inner join LOG l on i.CODIGO = l.CODIGOITEMPEDIDO
   inner join PEDIDOS p ON i.CODIGOPEDIDO = p.CODIGO
   INNER JOIN PRODUTODETALHE pd ON pd.CODIGO = i.CODIGOPRODUTODETALHE
   inner join PRODUTOS pr on pr.CODIGO = pd.CODIGOPRODUTO 
   inner join USUARIOS u1 on l.CODIGOUSUARIOLOGIN = u1.CODIGO 
   inner join USUARIOS u2 on l.CODIGOUSUARIOADMIN = u2.CODIGO 
   LEFT JOIN Contatos c1 ON c1.Codigo = i.CodigoColaborador
  LEFT JOIN Contatos c2 ON c2.Codigo = p.CodigoColaborador
WHERE i.DATADELETE BETWEEN @dIni AND @dFim)
ORDER BY CODIGO DESC;";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtTabela);

                clsItensPedido itens = new clsItensPedido(this.Conexao);

                // Added after Fill, so it is not part of the SQL. DataTable column lookup ignores
                // case, which lets "DescricaoProduto" and "Detalhes" below reach DESCRICAOPRODUTO
                // and DETALHES.
                dtTabela.Columns.Add("DESCRICAOPRODUTO", typeof(System.String));
                for (int i = 0; i < dtTabela.Rows.Count; i++)
                {                    
                    // A DBNull Detalhes gives "" from ToString, so items without details fall
                    // through to the plain product name.
                    if (dtTabela.Rows[i]["Detalhes"].ToString() != "")
                    {
                        // A positive CODIGOPRODUTODETALHE chooses FormatarDescricaoProdutoNew;
                        // zero or a negative value chooses FormatarDescricaoProduto, both given
                        // the details text and the product name.
                        if (ToInt32(dtTabela.Rows[i]["CODIGOPRODUTODETALHE"]) > 0)
                        {
                            dtTabela.Rows[i]["DescricaoProduto"] = itens.FormatarDescricaoProdutoNew(dtTabela.Rows[i]["Detalhes"].ToString(), dtTabela.Rows[i]["Nome"].ToString(), false, true);
                        }
                        else{
                            dtTabela.Rows[i]["DescricaoProduto"] = itens.FormatarDescricaoProduto(dtTabela.Rows[i]["Detalhes"].ToString(), dtTabela.Rows[i]["Nome"].ToString(), false, true);
                        }                        
                    }
                    else
                    {
                        dtTabela.Rows[i]["DescricaoProduto"] = dtTabela.Rows[i]["Nome"];
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }

        /// <summary>
        /// Listar todos os registros de log realizado no sistema 
        /// </summary>
        public DataTable ListarLogGeral(DateTime dataInicial, DateTime dataFinal)
        {
            DataTable dtTabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@dIni", dataInicial);
                objCommand.Parameters.AddWithValue("@dFim", dataFinal);

                // Reads the separate LOGGERAL table, inclusive on both dates and newest first. A
                // row whose CODIGOUSUARIOLOGIN has no match in USUARIOS is left out by the inner
                // join.
                objCommand.CommandText =
                   "SELECT " +
                   "  lg.DATAHORAOPERACAO DataHoraOperacao," +
                   "  lg.ORIGEM Origem," +                   
                   "  u1.LOGIN Login," +
                   "  lg.CODIGOUSUARIOLOGIN CodigoUsuarioLogin," +
                   "  lg.DESCRICAO Descricao" +
                   " FROM LOGGERAL lg" +
                   " INNER JOIN USUARIOS u1 on CODIGOUSUARIOLOGIN = u1.CODIGO" +                   
                   " WHERE lg.DATAHORAOPERACAO BETWEEN @dIni AND @dFim ORDER BY lg.DATAHORAOPERACAO DESC";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtTabela);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }
    }
}
