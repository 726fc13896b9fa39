/*
 * Reads and writes order item rows in a Firebird database through the connection, command, adapter
 * and reader objects inherited from clsConexao. Every method reuses them by clearing parameters
 * and replacing CommandText before it executes. Inserir and AlterarQuantidadeValor first ask
 * clsPedidos.VeficaPedido about the order and move stock through clsProdutos. The Marcar methods
 * set the Impresso flag that the listing filters later read back. Listings fill a DataTable, give
 * origin 3 and 8 rows pseudo-kitchen codes that are also registered in the shared
 * clsParametros.DtCozinhas, and build a DescricaoProduto column by parsing Detalhes with one of
 * two formatters.
 */
using Consumer.Common;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// An instance holds one item's fields, which Pesquisar fills and Inserir writes, next to query
    /// methods that ignore those fields. All methods share one command object, so two calls running
    /// on the same instance at once would overwrite each other's CommandText and parameters.
    /// </summary>
    public class clsItensPedido : clsConexao
    {
        string sqlListaItensPorPedido = @"SELECT
              ItensPedido.Codigo,
              ItensPedido.CodigoPai,
              ItensPedido.CodigoPedido,              
              ItensPedido.CodigoItemPedidoTipo,              
              ItensPedido.Quantidade,
              ItensPedido.ValorUnitario,
              ItensPedido.Detalhes,    
              ItensPedido.DataHoraCadastro,   
			  ItensPedido.CodigoPagamento,
              ItensPedido.NomeProduto AS Nome,              
              CASE WHEN ((Produtos.ItemCozinha = 'S' OR ((Pedidos.CodigoPedidoOrigem = 3 OR Pedidos.CodigoPedidoOrigem = 8) AND uc.SIGLA = 'UN')) AND (ItensPedido.CodigoPai IS NULL OR ItensPedido.CodigoItemPedidoTipo IN(1,4,5))) THEN ItensPedido.Impresso ELSE NULL END as IMPRESSO,
              Produtos.CodigoPersonalizado,              
              Produtos.CodigoProdutoTipo,
              Produtos.EstoqueControlado,   
              Produtos.ItemCozinha,   
              Produtos.IsentoTaxaServico, 
              Produtos.CodigoCozinha,
              uc.SIGLA as UnidadeComercializacao,
              -- Produtos.ItemPorKg,  -- deprecated 
              ProdutoDetalhe.CodigoProduto,
              Pedidos.Numero,
              Pedidos.CodigoPedidoOrigem,              
              COALESCE(Cozinhas.Descricao, '') AS DescricaoCozinha,
              COALESCE(Cozinhas.Impressora, '') AS Impressora,
              COALESCE(Cozinhas.Porta, '') AS Porta,
              COALESCE(Cozinhas.IP, '') AS IP,              
              COALESCE(Colaboradores.Nome, COALESCE(ColaboradorPedido.Nome, 'Nao Informado')) AS NomeColaborador,              
              ROUND(ItensPedido.Quantidade * ItensPedido.ValorUnitario, 2) AS Subtotal,
			  Pagamentos.Observacao
         FROM ItensPedido
              INNER JOIN Pedidos ON Pedidos.Codigo = ItensPedido.CodigoPedido
              INNER JOIN ProdutoDetalhe ON ItensPedido.CodigoProdutoDetalhe = ProdutoDetalhe.Codigo
              INNER JOIN Produtos ON ProdutoDetalhe.CodigoProduto = Produtos.Codigo
              inner join UNIDADECOMERCIALIZACAO uc on uc.CODIGO = Produtos.CODIGOUNIDADECOMERCIAL
              LEFT JOIN Cozinhas ON Cozinhas.Codigo = Produtos.CodigoCozinha              
              LEFT JOIN Contatos Colaboradores ON Colaboradores.Codigo = ItensPedido.CodigoColaborador                  
              LEFT JOIN Contatos ColaboradorPedido ON ColaboradorPedido.Codigo = Pedidos.CodigoColaborador   
              LEFT JOIN Pagamentos ON Pagamentos.Codigo = ItensPedido.CodigoPagamento
        WHERE 
              ITENSPEDIDO.DATADELETE IS NULL
              AND ItensPedido.CodigoPedido = @CodigoPedido                        
       ";

        /// <summary>
        /// Passes the connection text to the base class; the methods reuse it through Conexao
        /// whenever they create clsPedidos, clsProdutos or a second clsItensPedido.
        /// </summary>
        public clsItensPedido(string conexao) : base(conexao)
        {
        }

        /// <summary>
        /// Item fields. Pesquisar sets all ten from the stored row. Inserir writes every one except
        /// Codigo and Impresso into the new row or rows.
        /// </summary>
        public int Codigo { get; set; }
        public int CodigoPedido { get; set; }
        public int CodigoProduto { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorUnitario { get; set; }
        public string Detalhes { get; set; }
        public string Impresso { get; set; }
        public decimal PrecoCusto { get; set; }
        public int? CodigoColaborador { get; set; }
        public DateTime? DataHoraCadastro { get; set; }

        /// <summary>
        /// Inserts the item held in this object's properties. The order check comes first, then the
        /// stock movement for stock-controlled products, then the insert. porKg forces a single
        /// row. Otherwise the AgruparItens parameter decides between one row and one row per unit.
        /// </summary>
        public void Inserir(bool porKg, int? codigoUsuarioAcao)
        {
            try
            {
                clsPedidos clsPedidos = new clsPedidos(Conexao);
                // A non-empty text from VeficaPedido aborts the insert before any stock or row
                // change, and that text becomes the exception message.
                string Retorno = clsPedidos.VeficaPedido(CodigoPedido);
                if (Retorno != "")
                {
                    throw new Exception(Retorno);
                }

                // Opened once here and kept open for the product lookup and every insert below;
                // the finally block closes it on success and on failure.
                objConn.Open();
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT EstoqueControlado FROM Produtos WHERE Codigo=@Codigo";
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = CodigoProduto;
                // Reads the product's EstoqueControlado flag. A product code with no row makes
                // ExecuteScalar return null, and the ToString call then throws.
                if (objCommand.ExecuteScalar().ToString() == "S")
                {
                    clsProdutos clsProdutos = new clsProdutos(Conexao);
                    // Stock is moved before the insert runs, so a later insert failure leaves the
                    // stock already changed. Convert.ToInt32 rounds a decimal to the nearest
                    // integer, with halves going to the even one: 0.75 moves 1 unit and 2.5 moves
                    // 2.
                    clsProdutos.AlterarEstoque(CodigoProduto, Convert.ToInt32(Quantidade) * -1, clsProdutos.MovimentoEstoque.Sair, "Venda", "", codigoUsuarioAcao);
                }


                // Impresso is written as the literal 'N', so the Impresso property is never stored
                // by this method.
                objCommand.CommandText = "INSERT INTO ItensPedido (CodigoPedido, CodigoProduto, Quantidade, ValorUnitario, Detalhes, Impresso, PrecoCusto, CodigoColaborador, DataHoraCadastro) VALUES (@CodigoPedido, @CodigoProduto, @Quantidade, @ValorUnitario, @Detalhes, 'N', @PrecoCusto, @CodigoColaborador, @DataHoraCadastro)";

                // The single | evaluates both operands. Either one being true stores the whole
                // quantity in one row.
                if (CALVONO.Common.clsParametros.AgruparItens == "S" | porKg)
                {
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                    objCommand.Parameters.Add("@CodigoProduto", FbDbType.Integer).Value = CodigoProduto;
                    objCommand.Parameters.Add("@Quantidade", FbDbType.Double).Value = Quantidade;


                    objCommand.Parameters.Add("@ValorUnitario", FbDbType.Double).Value = ValorUnitario;
                    objCommand.Parameters.Add("@Detalhes", FbDbType.VarChar).Value = Detalhes;
                    objCommand.Parameters.Add("@PrecoCusto", FbDbType.Double).Value = PrecoCusto;
                    objCommand.Parameters.Add("@CodigoColaborador", FbDbType.Integer).Value = CodigoColaborador;
                    objCommand.Parameters.Add("@DataHoraCadastro", FbDbType.Date).Value = DataHoraCadastro;

                    objCommand.ExecuteNonQuery();
                }
                else
                {
                    // Writes one row of quantity 1 per unit while i <= Quantidade. A quantity of 3
                    // gives three rows, and 2.5 gives two.
                    for (int i = 1; i <= Quantidade; i++)
                    {
                        objCommand.Parameters.Clear();
                        objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                        objCommand.Parameters.Add("@CodigoProduto", FbDbType.Integer).Value = CodigoProduto;
                        objCommand.Parameters.Add("@Quantidade", FbDbType.Double).Value = 1;
                        objCommand.Parameters.Add("@ValorUnitario", FbDbType.Double).Value = ValorUnitario;
                        objCommand.Parameters.Add("@Detalhes", FbDbType.VarChar).Value = Detalhes;
                        objCommand.Parameters.Add("@PrecoCusto", FbDbType.Double).Value = PrecoCusto;
                        objCommand.Parameters.Add("@CodigoColaborador", FbDbType.Integer).Value = CodigoColaborador;
                        objCommand.Parameters.Add("@DataHoraCadastro", FbDbType.Date).Value = DataHoraCadastro;

                        objCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is carried into the new exception; the original type and stack
                // trace are dropped, as in most methods here.
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }
        /// <summary>
        /// Overwrites quantity, unit value and details of one item, then optionally puts stock
        /// back. The order check uses the order stored on the item, not a value from the caller.
        /// </summary>
        public void AlterarQuantidadeValor(int codigo, decimal novaQuantidade, decimal novoValor, string detalhes, int CodigoProduto, int DevolverNoEstoque, int? codigoUsuario)
        {
            try
            {                
                // A separate instance does the lookup, so this object's own properties are not
                // replaced by the stored item.
                clsItensPedido clsItensPedido = new clsItensPedido(Conexao);
                clsItensPedido.Pesquisar(codigo);
                clsPedidos clsPedidos = new clsPedidos(Conexao);
                string Retorno = clsPedidos.VeficaPedido(clsItensPedido.CodigoPedido);
                if (Retorno != "")
                {
                    throw new Exception(Retorno);
                }

                // The stock is not adjusted for the quantity change itself; only the explicit
                // DevolverNoEstoque amount below moves stock.
                objCommand.CommandText = "UPDATE ItensPedido SET Quantidade=@Quantidade, ValorUnitario=@ValorUnitario, Detalhes=@Detalhes WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Quantidade", FbDbType.Double).Value = novaQuantidade;
                objCommand.Parameters.Add("@ValorUnitario", FbDbType.Double).Value = novoValor;
                objCommand.Parameters.Add("@Detalhes", FbDbType.VarChar).Value = detalhes;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

                // Opened only after the parameters are set; the VeficaPedido check above runs
                // through other objects, before this connection is in use.
                objConn.Open();
                objCommand.ExecuteNonQuery();

                // Zero or a negative value skips the stock entry. If the update above throws, this
                // block never runs, so no stock comes back for a failed update.
                if (DevolverNoEstoque > 0)
                {
                    clsProdutos clsProdutos = new clsProdutos(Conexao);
                    // CodigoProduto here is the method parameter, which hides the property of the
                    // same name.
                    clsProdutos.AlterarEstoque(CodigoProduto, DevolverNoEstoque, clsProdutos.MovimentoEstoque.Entrar, "Correção", "", codigoUsuario);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }
        /// <summary>
        /// Sets Impresso='S' on items of one order. A positive kitchen code marks that kitchen's
        /// items. Any other code, including the pseudo-codes 0 and -1, takes the else branch.
        /// </summary>
        public void MarcarItensComoImpresso(int CodigoPedido, int CodigoCozinha)
        {
            try
            {
                objCommand.Parameters.Clear();

                if (CodigoCozinha > 0)
                {
                    // Reaches the product through ItensPedido.CodigoProduto. There is no
                    // Impresso<>'S' filter, so items already marked are written again with the
                    // same value.
                    objCommand.CommandText = "UPDATE ItensPedido SET Impresso='S' WHERE CodigoPedido=@CodigoPedido AND (SELECT ItemCozinha FROM Produtos WHERE Produtos.Codigo = ItensPedido.CodigoProduto) = 'S' AND (SELECT CodigoCozinha  FROM Produtos WHERE Produtos.Codigo = ItensPedido.CodigoProduto) = @CodigoCozinha ";
                    objCommand.Parameters.Add("@CodigoCozinha", FbDbType.Integer).Value = CodigoCozinha;


                }
                else
                {
                    //Vai ser marcado para todos
                    objCommand.CommandText = "UPDATE ItensPedido SET Impresso='S' WHERE CodigoPedido=@CodigoPedido AND (Impresso<>'S') AND (SELECT CodigoPedidoOrigem FROM Pedidos WHERE Pedidos.Codigo = ItensPedido.CodigoPedido) = 3 ";
                }
                // Added after the branch because both command texts use @CodigoPedido.
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Same marking as MarcarItensComoImpresso, but it finds the product through ProdutoDetalhe
        /// and can narrow the update to a single item.
        /// </summary>
        public void MarcarItensComoImpressoNew(int CodigoPedido, int CodigoCozinha, int? CodigoItemPai)
        {
            try
            {
                objCommand.Parameters.Clear();
                // Stays empty when CodigoItemPai is null, so the update then covers the whole
                // order.
                string _CodigoItemPai = "";
                if (CodigoItemPai != null)
                {
                    // The value is an int written straight into the SQL text, so only digits and a
                    // sign can appear. It filters on the item's own Codigo column.
                    _CodigoItemPai = $" AND Codigo={CodigoItemPai.Value} ";
                }

                if (CodigoCozinha > 0)
                {
                    // Both subqueries join Produtos through ProdutoDetalhe using
                    // ItensPedido.CodigoProdutoDetalhe rather than ItensPedido.CodigoProduto.
                    objCommand.CommandText = "UPDATE ItensPedido SET Impresso='S' WHERE CodigoPedido=@CodigoPedido " + _CodigoItemPai + " AND (SELECT ItemCozinha FROM Produtos INNER JOIN ProdutoDetalhe ON Produtos.Codigo = ProdutoDetalhe.CodigoProduto WHERE ProdutoDetalhe.Codigo = ItensPedido.CodigoProdutoDetalhe) = 'S' AND (SELECT CodigoCozinha  FROM Produtos INNER JOIN ProdutoDetalhe ON Produtos.Codigo = ProdutoDetalhe.CodigoProduto WHERE ProdutoDetalhe.Codigo = ItensPedido.CodigoProdutoDetalhe) = @CodigoCozinha ";
                    objCommand.Parameters.Add("@CodigoCozinha", FbDbType.Integer).Value = CodigoCozinha;
                }
                else
                {
                    //Vai ser marcado para todos
                    objCommand.CommandText = "UPDATE ItensPedido SET Impresso='S' WHERE CodigoPedido=@CodigoPedido " + _CodigoItemPai + " AND (Impresso<>'S') AND (SELECT CodigoPedidoOrigem FROM Pedidos WHERE Pedidos.Codigo = ItensPedido.CodigoPedido) = 3 ";
                }
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Marks every kitchen item of the order as printed, whatever its kitchen or the order's
        /// origin.
        /// </summary>
        public void MarcarTodosComoImpresso(int CodigoPedido)
        {
            try
            {
                objCommand.Parameters.Clear();

                //Todos os itens de cozinha dos pedidos balcão, que não tiveram impresso o comanda dos pedido, ficavam como não impresso. E o aparelho de mesa ficava o tempo todo tocando avisando do item de cozinha não impresso.
                objCommand.CommandText = "UPDATE ItensPedido SET Impresso='S' WHERE CodigoPedido=@CodigoPedido AND (SELECT ItemCozinha FROM Produtos INNER JOIN ProdutoDetalhe ON Produtos.Codigo = ProdutoDetalhe.CodigoProduto WHERE ProdutoDetalhe.Codigo = ItensPedido.CodigoProdutoDetalhe) = 'S' ";
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = CodigoPedido;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Writes the given text into Impresso unchanged; any value is accepted, not only 'S' or
        /// 'N'.
        /// </summary>
        public void AlterarItemImpresso(int CodigoItemPedido, string Impresso)
        {
            try
            {
                objCommand.CommandText = "UPDATE ItensPedido SET Impresso=@Impresso WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = CodigoItemPedido;
                objCommand.Parameters.Add("@Impresso", FbDbType.VarChar).Value = Impresso;

                objConn.Open();
                objCommand.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Loads one item by Codigo into this object's properties. It returns true when a row is
        /// found. When none is found it returns false and leaves the properties as they were.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            Boolean Retorno = false;
            objCommand.CommandText = "select * from ItensPedido WHERE Codigo = @Codigo";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
            try
            {
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // Codigo is the key, so at most one row is read.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoPedido = Convert.ToInt32(objReader["CodigoPedido"]);
                    CodigoProduto = Convert.ToInt32(objReader["CodigoProduto"]);
                    // Convert.ToDecimal throws on DBNull, so a null Quantidade, ValorUnitario or
                    // PrecoCusto makes the whole lookup throw.
                    Quantidade = Convert.ToDecimal(objReader["Quantidade"]);
                    ValorUnitario = Convert.ToDecimal(objReader["ValorUnitario"]);
                    Detalhes = objReader["Detalhes"].ToString();
                    Impresso = objReader["Impresso"].ToString();
                    PrecoCusto = Convert.ToDecimal(objReader["PrecoCusto"]);
                    CodigoColaborador = ReaderToNullInt32(objReader["CodigoColaborador"]);
                    DataHoraCadastro = ReaderToNullDateTime(objReader["DataHoraCadastro"]);
                    Retorno = true;
                }
                objReader.Close();
            }
            catch (Exception ex)
            {
                // Unlike most methods here, the original exception is kept as the inner exception.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
            return Retorno;
        }

        /// <summary>
        /// Shorthand that always shows complements and notes.
        /// </summary>
        public DataTable ListarTodos(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao)
        {
            return ListarItensPedido(codigoPedido, somenteNaoImpresso, quebraLinhaDescricao, true);
        }
        public DataTable ListarTodos(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao, bool ExibirObsCompl)
        {
            return ListarItensPedido(codigoPedido, somenteNaoImpresso, quebraLinhaDescricao, ExibirObsCompl);
        }

        /// <summary>
        /// Lists an order's items from vwItensPedido and adds two computed columns:
        /// DescricaoProduto and Tempo, the item's age as text. Fill opens and closes the connection
        /// by itself when it is closed, which is why no explicit Open appears here.
        /// </summary>
        private DataTable ListarItensPedido(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao, bool ExibirObsCompl)
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.CommandText = "SELECT * FROM vwItensPedido WHERE CodigoPedido=@CodigoPedido ";
                if (somenteNaoImpresso)
                {
                    // Keeps only rows not yet printed whose product is a kitchen item or whose
                    // order has origin 3 or 8. Impresso NULL counts as not printed.
                    objCommand.CommandText += " AND (ItemCozinha='S' OR CodigoPedidoOrigem = 3 OR CodigoPedidoOrigem = 8) AND (Impresso='N' OR Impresso IS NULL) ";
                }

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                // These columns are added after Fill, so they are empty until the loop below fills
                // them for each row.
                dt.Columns.Add("DescricaoProduto", typeof(string));
                dt.Columns.Add("Tempo", typeof(string));
                // Caches the order's DataAbertura so the order is looked up at most once while
                // that lookup keeps returning a value. If it returns null, the lookup is retried
                // for the next row.
                DateTime? dataAbertura = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Only rows with an origin and no kitchen are patched, so a product with its
                    // own kitchen keeps it even on origin 3 or 8 orders.
                    if (dt.Rows[i]["CodigoPedidoOrigem"] != DBNull.Value && dt.Rows[i]["CodigoCozinha"] == DBNull.Value)
                    {
                        // Origin 3 rows get kitchen code 0 and printer "Mesma do Caixa", so code
                        // that routes by kitchen code treats them as one group.
                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 3)
                        {
                            dt.Rows[i]["CodigoCozinha"] = 0;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Cardápio QR-Code *";

                            // DtCozinhas is shared static state. The existence check keeps
                            // repeated listings from adding a second row with code 0. The five
                            // values follow that table's column order.
                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=0").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(0, "* Cardápio QR-Code *", "Mesma do Caixa", "", "");
                            }
                        }
                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 8)
                        {
                            dt.Rows[i]["CodigoCozinha"] = -1;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Totem *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=-1").Length == 0)
                            {
                                // The row is added with code -1, matching the CODIGO=-1 check,
                                // so it is registered only once.
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(-1, "* Totem *", "Mesma do Caixa", "", "");
                            }
                        }
                    }

                    // Items without Detalhes use the plain product name as their description.
                    if (dt.Rows[i]["Detalhes"].ToString() != "")
                    {
                        dt.Rows[i]["DescricaoProduto"] = FormatarDescricaoProduto(dt.Rows[i]["Detalhes"].ToString(), dt.Rows[i]["Nome"].ToString(), quebraLinhaDescricao, ExibirObsCompl);
                    }
                    else
                    {
                        dt.Rows[i]["DescricaoProduto"] = dt.Rows[i]["Nome"];
                    }

                    // ts starts at the current time and stays there if neither the item's
                    // DATAHORACADASTRO nor the order's opening time can be found. The item then
                    // counts as just registered.
                    string tempo = "";
                    DateTime ts = DateTime.Now;
                    if (dt.Rows[i]["DATAHORACADASTRO"] != DBNull.Value)
                    {
                        ts = Convert.ToDateTime(dt.Rows[i]["DATAHORACADASTRO"]);
                    }
                    else
                    {
                        // A failure in the order lookup, or a null DataAbertura making .Value
                        // throw, is swallowed here so that one row cannot stop the listing.
                        try
                        {
                            if (dataAbertura == null)
                            {
                                clsPedidos clsPedidos = new clsPedidos(Conexao);
                                clsPedidos.Pesquisar(codigoPedido);
                                dataAbertura = clsPedidos.DataAbertura;
                            }
                            ts = dataAbertura.Value;

                        }
                        catch (Exception)
                        {

                        }
                    }
                    // Ages of one day or less use the relative text from
                    // Helper.ToDateTimeDiffAmigavel with " atrás" appended. An empty text from it
                    // becomes "Agora".
                    var diferenca = DateTime.Now.Subtract(ts);
                    if (diferenca.TotalDays <= 1)
                    {
                        tempo = CALVONO.Common.Helper.ToDateTimeDiffAmigavel(ts, DateTime.Now);
                        if (tempo != "")
                        {
                            dt.Rows[i]["Tempo"] = tempo + " atrás";
                        }
                        else
                        {
                            dt.Rows[i]["Tempo"] = "Agora";
                        }

                    }
                    else
                    {
                        // Older items show the absolute time: an item registered two days ago
                        // shows something like "05/03/24 14:30".
                        dt.Rows[i]["Tempo"] = ts.ToString("dd/MM/yy HH:mm");
                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Lists an order's items from vwItensPedido with Quantidade and Subtotal summed over rows
        /// that share every grouped column. There is no Tempo column, but the same kitchen patching
        /// and description building apply.
        /// </summary>
        public DataTable ListarTodosAgrupando(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao, bool incluirAtendente, bool ExibirObsCompl)
        {
            DataTable dt = new DataTable();
            try
            {
                string atendente = "";
                if (incluirAtendente)
                {
                    atendente = "NomeColaborador,";
                }
                // The Codigo column is the item code only when ITEMPORKG='S' and 0 for every other
                // row, and the final ORDER BY uses it.
                objCommand.CommandText = "SELECT CodigoPedido, CodigoProduto, Detalhes, Impresso, CodigoPersonalizado, Nome, EstoqueControlado, ItemCozinha, IsentoTaxaServico, CodigoPedidoOrigem, CodigoCozinha, DescricaoCozinha, Impressora, Porta, IP, ValorUnitario, " + atendente +
                    " iif(ITEMPORKG='S', Codigo, 0) AS Codigo, SUM(Quantidade) AS Quantidade, SUM(Subtotal) AS Subtotal " +
                    " FROM vwItensPedido WHERE CodigoPedido=@CodigoPedido";
                if (somenteNaoImpresso)
                {
                    objCommand.CommandText += " AND (ItemCozinha='S' OR CodigoPedidoOrigem = 3 OR CodigoPedidoOrigem = 8) AND (Impresso='N' OR Impresso IS NULL) ";
                }
                // The attendant name is a group key only when incluirAtendente is set. In that
                // case the same product sold by two attendants gives two rows.
                objCommand.CommandText += " GROUP BY CodigoPedido, CodigoProduto, Detalhes, Impresso, CodigoPersonalizado, Nome, EstoqueControlado, ItemCozinha, IsentoTaxaServico, CodigoPedidoOrigem, CodigoCozinha, DescricaoCozinha, Impressora, Porta, IP, ValorUnitario, " + atendente + " Codigo ORDER BY Codigo";


                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                dt.Columns.Add("DescricaoProduto", typeof(string));

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Same origin 3 and 8 pseudo-kitchen patching as ListarItensPedido, including
                    // the one-time registration in DtCozinhas.
                    if (dt.Rows[i]["CodigoPedidoOrigem"] != DBNull.Value && dt.Rows[i]["CodigoCozinha"] == DBNull.Value)
                    {
                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 3)
                        {
                            dt.Rows[i]["CodigoCozinha"] = 0;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Cardápio QR-Code *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=0").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(0, "* Cardápio QR-Code *", "Mesma do Caixa", "", "");
                            }
                        }

                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 8)
                        {
                            dt.Rows[i]["CodigoCozinha"] = -1;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Totem *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=-1").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(-1, "* Totem *", "Mesma do Caixa", "", "");
                            }
                        }
                    }

                    // Uses the '#'-section formatter, as ListarItensPedido does; the New listings
                    // use FormatarDescricaoProdutoNew instead.
                    if (dt.Rows[i]["Detalhes"].ToString() != "")
                    {
                        dt.Rows[i]["DescricaoProduto"] = FormatarDescricaoProduto(dt.Rows[i]["Detalhes"].ToString(), dt.Rows[i]["Nome"].ToString(), quebraLinhaDescricao, ExibirObsCompl);
                    }
                    else
                    {
                        dt.Rows[i]["DescricaoProduto"] = dt.Rows[i]["Nome"];
                    }
                }
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Turns a Detalhes text made of '#'-separated sections into display text. "0:" holds the
        /// size, "1:" the composition parts starting with "1/", "2:" the add-ons joined by '+', and
        /// "3:" the notes joined by '/'. Example: "#0:Grande#2:Bacon+Ovo#3:Sem cebola" with name
        /// "X-Burger", no line breaks and complements shown gives "Grande X-Burger +Bacon +Ovo *Sem
        /// cebola".
        /// </summary>
        public string FormatarDescricaoProduto(string s, string nomeProduto, bool quebrarLinha, bool exibirObsCompl)
        {
            try
            {
                // Section prefixes. Each section is matched on its first two characters only.
                string tamanhoS = "0:";
                string composicaoS = "1:";
                string adicionaisS = "2:";
                string obsS = "3:";

                string separador = " ";
                string identacao = "";
                string identacaoComposicao = "";

                // With line breaks, each part goes on its own line, indented five spaces.
                // Composition extras get ten spaces, because both indents are added together.
                if (quebrarLinha)
                {
                    separador = "\r\n";
                    identacao = "     ";
                    identacaoComposicao = "     ";
                }

                // Empty sections between consecutive '#' are discarded. A remaining section
                // shorter than two characters makes Substring throw, and the exception propagates.
                string[] inf = s.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                string descricao = "";
                bool tamanhorenaodefinido = false;
                bool composicaorenaodefinida = false;

                string tamanhoDefinido = "";

                for (int i = 0; i < inf.Length; i++)
                {
                    if (inf[i].Substring(0, 2) == tamanhoS)
                    {
                        if (quebrarLinha)
                        {
                            // With line breaks the size text keeps its spacing and gets a line
                            // break; without them it is trimmed and followed by one space. If
                            // several "0:" sections appear, the last one wins.
                            tamanhoDefinido = inf[i].Remove(0, 2) + separador;
                        }
                        else
                        {
                            tamanhoDefinido = inf[i].Remove(0, 2).Trim() + " ";
                        }
                        tamanhorenaodefinido = true;
                    }

                    if (inf[i].Substring(0, 2) == composicaoS)
                    {
                        // "1:1/2 Calabresa1/2 Mussarela" splits into "2 Calabresa" and "2
                        // Mussarela", and each part gets its "1/" back when appended below.
                        string[] comp = inf[i].Remove(0, 2).Trim().Split(new string[] { "1/" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string item in comp)
                        {
                            // A part can carry "::" fields. "2 Calabresa::Catupiry+Bacon::Sem sal"
                            // yields the add-ons Catupiry and Bacon and the note "Sem sal". They
                            // are shown only when exibirObsCompl is set.
                            string[] composicaoObs = item.Trim().Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                            string composicaoItem = composicaoObs[0];

                            if (exibirObsCompl)
                            {
                                if (composicaoObs.Length > 1)
                                {
                                    composicaoItem = composicaoItem + separador;
                                    string[] adicionaisComp = composicaoObs[1].Trim().Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int j = 0; j < adicionaisComp.Length; j++)
                                    {
                                        composicaoItem = composicaoItem + identacao + identacaoComposicao + "+" + adicionaisComp[j].Trim() + separador;
                                    }
                                }
                                if (composicaoObs.Length > 2)
                                {
                                    string[] obsComp = composicaoObs[2].Trim().Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int j = 0; j < obsComp.Length; j++)
                                    {
                                        composicaoItem = composicaoItem + identacao + identacaoComposicao + "*" + obsComp[j].Trim() + separador;
                                    }
                                }
                            }
                            // Restores the "1/" removed by the split, so "2 Calabresa" prints as
                            // "1/2 Calabresa". Each part marks that a composition exists, which
                            // later replaces the product name.
                            descricao += identacao + "1/" + composicaoItem.Trim() + separador;
                            composicaorenaodefinida = true;
                        }
                    }

                    // When exibirObsCompl is false, add-on and note sections are skipped entirely;
                    // size and composition still print.
                    if (exibirObsCompl)
                    {
                        if (inf[i].Substring(0, 2) == adicionaisS)
                        {
                            string[] adic = inf[i].Remove(0, 2).Trim().Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                            for (int j = 0; j < adic.Length; j++)
                            {
                                descricao += identacao + "+" + adic[j].Trim() + separador;
                            }
                        }

                        if (inf[i].Substring(0, 2) == obsS)
                        {
                            string[] obsc = inf[i].Remove(0, 2).Trim().Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            for (int j = 0; j < obsc.Length; j++)
                            {
                                descricao += identacao + "*" + obsc[j].Trim() + separador;
                            }
                        }
                    }
                }

                // With a size and no composition, the output is size, name, then extras. With a
                // composition, the parts replace the name. Without a size, the name leads, and a
                // composition then follows it.
                if (tamanhorenaodefinido)
                {
                    if (!composicaorenaodefinida)
                    {
                        descricao = tamanhoDefinido + identacao + nomeProduto + separador + descricao;
                    }
                    else
                    {
                        descricao = tamanhoDefinido + descricao;
                    }
                    // Runs only when a size is present. A whole-item part "1/1 Calabresa" loses
                    // its "1/1" and prints as "Calabresa".
                    descricao = descricao.Replace("1/1", "");

                }
                else
                {
                    descricao = nomeProduto + separador + descricao;
                }

                // Trimming removes the trailing separator that every appended part leaves behind.
                return (descricao.Trim());
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Returns only the requested part of a '#'-section Detalhes text as plain lines, without
        /// the name, indentation or '+' and '*' markers. Parts other than the size are joined by
        /// "\r\n" and trimmed. A missing part gives "".
        /// </summary>
        public string ExtrairParteDescricao(string s, ParteDescricaoEnum parte)
        {
            string parteDescricao = "";
            string separador = "\r\n";
            try
            {
                string tamanhoS = "0:";
                string composicaoS = "1:";
                string adicionaisS = "2:";
                string obsS = "3:";

                string[] inf = s.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < inf.Length; i++)
                {
                    // Only the last "0:" section is kept, because each match overwrites the
                    // previous one.
                    if ((parte == ParteDescricaoEnum.Tamanho)
                        && inf[i].Substring(0, 2) == tamanhoS)
                    {
                        parteDescricao = inf[i].Remove(0, 2).Trim();
                    }
                    if ((parte == ParteDescricaoEnum.Composicao)
                        && inf[i].Substring(0, 2) == composicaoS)
                    {
                        // Each composition part gets its "1/" prefix back, so "1:1/2 A1/2 B"
                        // returns "1/2 A" and "1/2 B" on two lines.
                        string[] comp = inf[i].Remove(0, 2).Trim().Split(new string[] { "1/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < comp.Length; j++)
                        {
                            parteDescricao += ("1/" + comp[j].Trim()) + separador;
                        }
                    }

                    if ((parte == ParteDescricaoEnum.Adicionais)
                        && inf[i].Substring(0, 2) == adicionaisS)
                    {
                        string[] adic = inf[i].Remove(0, 2).Trim().Split(new string[] { "+" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < adic.Length; j++)
                        {
                            parteDescricao += adic[j].Trim() + separador;
                        }
                    }
                    if ((parte == ParteDescricaoEnum.Obsercacao)
                        && inf[i].Substring(0, 2) == obsS)
                    {
                        string[] obsc = inf[i].Remove(0, 2).Trim().Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < obsc.Length; j++)
                        {
                            parteDescricao += obsc[j].Trim() + separador;
                        }
                    }

                }

                // The same two-character rule as FormatarDescricaoProduto applies: a section
                // shorter than two characters makes Substring throw.
                return (parteDescricao.Trim());
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Chooses the part for ExtrairParteDescricao. The values equal the section digits, but
        /// matching uses the prefix strings, not these numbers.
        /// </summary>
        public enum ParteDescricaoEnum
        {
            Tamanho = 0,
            Composicao = 1,
            Adicionais = 2,
            Obsercacao = 3
        }

        /// <summary>
        /// Shorthand that always shows the notes.
        /// </summary>
        public DataTable ListarTodosNew(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao)
        {
            return ListarItensPedidoNew(codigoPedido, somenteNaoImpresso, quebraLinhaDescricao, true);
        }
        public DataTable ListarTodosNew(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao, bool ExibirObsCompl)
        {
            return ListarItensPedidoNew(codigoPedido, somenteNaoImpresso, quebraLinhaDescricao, ExibirObsCompl);
        }

        /// <summary>
        /// Builds the order history summary from live items. Children follow their parent: for
        /// items 10, 11 (child of 10), 12 and 13 (child of 10), the sort keys are 10, 10, 12, 10
        /// and the order is 10, 11, 13, 12.
        /// </summary>
        public DataTable ListarResumoHistorico(int codigoPedido)
        {
            DataTable dt = new DataTable();
            objCommand.Parameters.Clear();
            // Left joins keep items whose product detail or product is gone. The name falls back
            // from the stored NomeProduto to the product name and then to ''. Subtotal takes the
            // first non-null of ValorTotal, ValorItem, and quantity times unit value, and is cast
            // to four decimals.
            objCommand.CommandText = "SELECT " +
                "  ItensPedido.Codigo, " +
                "  ItensPedido.CodigoPai, " +
                "  ItensPedido.CodigoPedido, " +
                "  ItensPedido.Quantidade, " +
                "  ItensPedido.ValorUnitario, " +
                "  ItensPedido.Detalhes, " +
                "  COALESCE(ItensPedido.NomeProduto, Produtos.Nome, '') AS Nome, " +
                "  CAST(COALESCE(ItensPedido.ValorTotal, ItensPedido.ValorItem, ItensPedido.Quantidade * ItensPedido.ValorUnitario, 0) AS DECIMAL(16, 4)) AS Subtotal " +
                "FROM ItensPedido " +
                "  LEFT JOIN ProdutoDetalhe ON ItensPedido.CodigoProdutoDetalhe = ProdutoDetalhe.Codigo " +
                "  LEFT JOIN Produtos ON COALESCE(ProdutoDetalhe.CodigoProduto, ItensPedido.CodigoProduto) = Produtos.Codigo " +
                "WHERE ItensPedido.DataDelete IS NULL " +
                "  AND ItensPedido.CodigoPedido = @CodigoPedido " +
                "ORDER BY COALESCE(ItensPedido.CodigoPai, ItensPedido.Codigo), " +
                "  CASE WHEN ItensPedido.CodigoPai IS NULL THEN 0 ELSE 1 END, " +
                "  ItensPedido.Codigo ";

            objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
            objAdapter.SelectCommand = objCommand;
            objAdapter.Fill(dt);

            dt.Columns.Add("DescricaoProduto", typeof(string));
            foreach (DataRow row in dt.Rows)
            {
                string nomeProduto = row["Nome"].ToString();
                string detalhes = row["Detalhes"].ToString();
                // A '#' in Detalhes selects the section formatter; other non-empty text is treated
                // as comma-separated notes. Both are called without line breaks and with notes
                // shown.
                if (string.IsNullOrEmpty(detalhes))
                {
                    row["DescricaoProduto"] = nomeProduto;
                }
                else if (detalhes.Contains("#"))
                {
                    row["DescricaoProduto"] = FormatarDescricaoProduto(detalhes, nomeProduto, false, true);
                }
                else
                {
                    row["DescricaoProduto"] = FormatarDescricaoProdutoNew(detalhes, nomeProduto, false, true);
                }
            }

            // The DescricaoProduto built above is reused by PrepararResumoHistorico before it
            // falls back to the name.
            return PrepararResumoHistorico(dt);
        }

        /// <summary>
        /// Converts any item table into a fixed seven-column summary table. A null input gives an
        /// empty table that still has the columns. Columns missing from the input read as DBNull,
        /// so tables from other queries are accepted.
        /// </summary>
        public static DataTable PrepararResumoHistorico(DataTable itensPedido)
        {
            DataTable resumo = CriarTabelaResumoHistorico();
            if (itensPedido == null)
            {
                return resumo;
            }

            foreach (DataRow row in itensPedido.Rows)
            {
                decimal quantidade = ObterDecimal(row, "Quantidade");
                decimal valorUnitario = ObterDecimal(row, "ValorUnitario");
                decimal subtotal = ObterDecimal(row, "Subtotal");
                // A zero subtotal falls back to a ValorTotal column and then to quantity times
                // unit value. Quantity 2 and unit value 7.50 with no subtotal give 15.00.
                if (subtotal == 0)
                {
                    subtotal = ObterDecimal(row, "ValorTotal");
                }
                if (subtotal == 0)
                {
                    subtotal = quantidade * valorUnitario;
                }

                // A non-null CodigoPai marks a child row; its description gets the "... " prefix.
                object codigoPai = ObterValor(row, "CodigoPai");
                string descricao = ObterDescricaoProdutoResumo(row, codigoPai);

                // The values must stay in the same order as the columns declared in
                // CriarTabelaResumoHistorico. A missing Codigo or CodigoPedido is stored as
                // DBNull.
                resumo.Rows.Add(
                    ObterValor(row, "Codigo"),
                    codigoPai,
                    ObterValor(row, "CodigoPedido"),
                    quantidade,
                    descricao,
                    valorUnitario,
                    subtotal);
            }

            return resumo;
        }

        /// <summary>
        /// Column order here fixes the argument order of the Rows.Add call in
        /// PrepararResumoHistorico.
        /// </summary>
        private static DataTable CriarTabelaResumoHistorico()
        {
            return new DataTable("ItensPedidoHistorico")
            {
                Columns =
                {
                    { "Codigo", typeof(int) },
                    { "CodigoPai", typeof(int) },
                    { "CodigoPedido", typeof(int) },
                    { "Quantidade", typeof(decimal) },
                    { "DescricaoProduto", typeof(string) },
                    { "ValorUnitario", typeof(decimal) },
                    { "Subtotal", typeof(decimal) }
                }
            };
        }

        /// <summary>
        /// Falls back from DescricaoProduto to Nome, then to NomeProduto, then to "Item sem
        /// descrição". Whitespace-only text counts as missing.
        /// </summary>
        private static string ObterDescricaoProdutoResumo(DataRow itemPedido, object codigoPai)
        {
            string descricao = ObterTexto(itemPedido, "DescricaoProduto");
            if (string.IsNullOrWhiteSpace(descricao))
            {
                descricao = ObterTexto(itemPedido, "Nome");
            }
            if (string.IsNullOrWhiteSpace(descricao))
            {
                descricao = ObterTexto(itemPedido, "NomeProduto");
            }
            if (string.IsNullOrWhiteSpace(descricao))
            {
                descricao = "Item sem descrição";
            }

            descricao = descricao.Trim();
            // The StartsWith check keeps an already-prefixed description from getting a second
            // "...".
            if (codigoPai != DBNull.Value && !descricao.StartsWith("..."))
            {
                descricao = "... " + descricao;
            }

            return descricao;
        }

        /// <summary>
        /// An absent column, a null and DBNull all come back as DBNull, so callers need a single
        /// check.
        /// </summary>
        private static object ObterValor(DataRow row, string coluna)
        {
            if (!row.Table.Columns.Contains(coluna) || row[coluna] == null || row[coluna] == DBNull.Value)
            {
                return DBNull.Value;
            }

            return row[coluna];
        }

        /// <summary>
        /// A missing value becomes "" instead of null.
        /// </summary>
        private static string ObterTexto(DataRow row, string coluna)
        {
            object valor = ObterValor(row, coluna);
            return valor == DBNull.Value ? "" : valor.ToString();
        }

        /// <summary>
        /// A missing value becomes 0, which PrepararResumoHistorico treats as "use the next
        /// fallback".
        /// </summary>
        private static decimal ObterDecimal(DataRow row, string coluna)
        {
            object valor = ObterValor(row, coluna);
            return valor == DBNull.Value ? 0 : Convert.ToDecimal(valor);
        }

        /// <summary>
        /// Same processing as ListarItensPedido, but it runs the sqlListaItensPorPedido query,
        /// orders rows by registration time and formats Detalhes as comma-separated notes.
        /// </summary>
        private DataTable ListarItensPedidoNew(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao, bool ExibirObs)
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.CommandText = sqlListaItensPorPedido;
                if (somenteNaoImpresso)
                {
                    // Appended before the ORDER BY below, because the base query ends inside its
                    // WHERE clause.
                    objCommand.CommandText += " AND (ItemCozinha='S' OR CodigoPedidoOrigem = 3 OR CodigoPedidoOrigem = 8) AND (Impresso='N' OR Impresso IS NULL) ";
                }
                // Must stay the last clause added; any filter appended after it would produce
                // invalid SQL.
                objCommand.CommandText += " ORDER BY ItensPedido.DataHoraCadastro";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                dt.Columns.Add("DescricaoProduto", typeof(string));
                dt.Columns.Add("Tempo", typeof(string));
                DateTime? dataAbertura = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["CodigoPedidoOrigem"] != DBNull.Value && dt.Rows[i]["CodigoCozinha"] == DBNull.Value)
                    {
                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 3)
                        {
                            dt.Rows[i]["CodigoCozinha"] = 0;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Cardápio QR-Code *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=0").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(0, "* Cardápio QR-Code *", "Mesma do Caixa", "", "");
                            }
                        }
                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 8)
                        {
                            dt.Rows[i]["CodigoCozinha"] = -1;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Totem *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=-1").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(-1, "* Totem *", "Mesma do Caixa", "", "");
                            }
                        }
                    }

                    // Detalhes goes through the comma-based formatter here, not the '#'-section
                    // one.
                    if (dt.Rows[i]["Detalhes"] != null && dt.Rows[i]["Detalhes"].ToString() != "")
                    {
                        dt.Rows[i]["DescricaoProduto"] = FormatarDescricaoProdutoNew(dt.Rows[i]["Detalhes"].ToString(), dt.Rows[i]["Nome"].ToString(), quebraLinhaDescricao, ExibirObs);
                    }
                    else
                    {
                        dt.Rows[i]["DescricaoProduto"] = dt.Rows[i]["Nome"];
                    }

                    string tempo = "";
                    DateTime ts = DateTime.Now;
                    if (dt.Rows[i]["DATAHORACADASTRO"] != DBNull.Value)
                    {
                        ts = Convert.ToDateTime(dt.Rows[i]["DATAHORACADASTRO"]);
                    }
                    else
                    {
                        try
                        {
                            if (dataAbertura == null)
                            {
                                clsPedidos clsPedidos = new clsPedidos(Conexao);
                                clsPedidos.Pesquisar(codigoPedido);
                                dataAbertura = clsPedidos.DataAbertura;
                            }
                            ts = dataAbertura.Value;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    var diferenca = DateTime.Now.Subtract(ts);
                    if (diferenca.TotalDays <= 1)
                    {
                        tempo = CALVONO.Common.Helper.ToDateTimeDiffAmigavel(ts, DateTime.Now);
                        if (tempo != "")
                        {
                            dt.Rows[i]["Tempo"] = tempo + " atrás";
                        }
                        else
                        {
                            dt.Rows[i]["Tempo"] = "Agora";
                        }
                    }
                    else
                    {
                        dt.Rows[i]["Tempo"] = ts.ToString("dd/MM/yy HH:mm");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Grouped listing built on sqlListaItensPorPedido as a derived table. Rows with zero or
        /// negative quantity are left out before summing. There is no Tempo column.
        /// </summary>
        public DataTable ListarTodosAgrupandoNew(int codigoPedido, bool somenteNaoImpresso, bool quebraLinhaDescricao, bool incluirAtendente, bool ExibirObs)
        {
            DataTable dt = new DataTable();
            try
            {
                string atendente = "";
                if (incluirAtendente)
                {
                    atendente = "NomeColaborador,";
                }
                // Items sold by 'kg' or 'l' keep their own Codigo; all others show 0, which ORDER
                // BY sorts first. The comparison uses the exact lowercase unit texts.
                objCommand.CommandText = "SELECT CodigoPedido, CodigoProduto, Detalhes, Impresso, CodigoPersonalizado, Nome, EstoqueControlado, ItemCozinha, IsentoTaxaServico, CodigoPedidoOrigem, CodigoCozinha, DescricaoCozinha, Impressora, Porta, IP, ValorUnitario, " + atendente +
                    " iif(UnidadeComercializacao='kg' OR UnidadeComercializacao='l', Codigo, 0) AS Codigo, SUM(Quantidade) AS Quantidade, SUM(Subtotal) AS Subtotal " +
                    " FROM (" + sqlListaItensPorPedido + ") WHERE Quantidade > 0 ";
                if (somenteNaoImpresso)
                {
                    // The filter applies to the derived table's columns, so Impresso here is the
                    // value from the base query's CASE, which is NULL for items outside its
                    // conditions.
                    objCommand.CommandText += " AND (ItemCozinha='S' OR CodigoPedidoOrigem = 3 OR CodigoPedidoOrigem = 8) AND (Impresso='N' OR Impresso IS NULL) ";
                }
                objCommand.CommandText += " GROUP BY CodigoPedido, CodigoProduto, Detalhes, Impresso, CodigoPersonalizado, Nome, EstoqueControlado, ItemCozinha, IsentoTaxaServico, CodigoPedidoOrigem, CodigoCozinha, DescricaoCozinha, Impressora, Porta, IP, ValorUnitario, " + atendente + " Codigo ORDER BY Codigo";


                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FbDbType.Integer).Value = codigoPedido;
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                dt.Columns.Add("DescricaoProduto", typeof(string));

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["CodigoPedidoOrigem"] != DBNull.Value && dt.Rows[i]["CodigoCozinha"] == DBNull.Value)
                    {
                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 3)
                        {
                            dt.Rows[i]["CodigoCozinha"] = 0;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Cardápio QR-Code *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=0").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(0, "* Cardápio QR-Code *", "Mesma do Caixa", "", "");
                            }
                        }

                        if (Convert.ToInt32(dt.Rows[i]["CodigoPedidoOrigem"]) == 8)
                        {
                            dt.Rows[i]["CodigoCozinha"] = -1;
                            dt.Rows[i]["IMPRESSORA"] = "Mesma do Caixa";
                            dt.Rows[i]["DescricaoCozinha"] = "* Totem *";

                            if (CALVONO.Common.clsParametros.DtCozinhas.Select("CODIGO=-1").Length == 0)
                            {
                                CALVONO.Common.clsParametros.DtCozinhas.Rows.Add(-1, "* Totem *", "Mesma do Caixa", "", "");
                            }
                        }
                    }

                    // Uses the comma-based formatter, matching ListarItensPedidoNew.
                    if (dt.Rows[i]["Detalhes"] != null && dt.Rows[i]["Detalhes"].ToString() != "")
                    {
                        dt.Rows[i]["DescricaoProduto"] = FormatarDescricaoProdutoNew(dt.Rows[i]["Detalhes"].ToString(), dt.Rows[i]["Nome"].ToString(), quebraLinhaDescricao, ExibirObs);
                    }
                    else
                    {
                        dt.Rows[i]["DescricaoProduto"] = dt.Rows[i]["Nome"];
                    }
                }
            }

            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Treats detalhes as comma-separated notes. Each note is trimmed, prefixed with '*' and
        /// placed after the name. "Sem gelo, Com limão" for "Suco" without line breaks gives "Suco
        /// *Sem gelo *Com limão". When exibirObs is false, only the trimmed name is returned.
        /// </summary>
        public string FormatarDescricaoProdutoNew(string detalhes, string nomeProduto, bool quebrarLinha, bool exibirObs)
        {
            try
            {
                string separador = " ";
                string identacao = "";

                if (quebrarLinha)
                {
                    separador = "\r\n";
                    identacao = "     ";
                }
                string obs = "";
                if (exibirObs)
                {
                    string[] dtls = detalhes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < dtls.Length; i++)
                    {
                        obs += identacao + "*" + dtls[i].Trim() + separador;
                    }
                }
                string descricao = nomeProduto + separador + obs;
                return (descricao.Trim());
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Sets JUNCAOMESA='S' on every item of each order in vwPedidos whose DataFechamento is
        /// null.
        /// </summary>
        public void MarcarJuncaoParaPedidosAbertos()
        {
            try
            {
                DataTable dt = new DataTable();
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT Codigo FROM vwPedidos WHERE DataFechamento IS NULL";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);
                string s = "";

                // Builds a comma-separated code list: open orders 5, 9 and 12 give "5, 9, 12".
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        s += dt.Rows[i]["Codigo"].ToString();
                    }
                    else
                    {
                        s = s + ", " + dt.Rows[i]["Codigo"].ToString();
                    }
                }
                // With no open orders, the method returns before the update, because "IN()" with
                // an empty list is not valid SQL. The finally block still runs Close on the
                // unopened connection.
                if (s == "")
                {
                    return;
                }
                objCommand.Parameters.Clear();
                objCommand.CommandText = "UPDATE ItensPedido SET JUNCAOMESA='S' WHERE CodigoPedido IN(" + s + ")";
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Returns every ItensPedido row, deleted ones included, with no filter or ordering.
        /// </summary>
        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT * FROM ItensPedido";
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
        /// Links an item to a payment only if it has none. An item already linked keeps its
        /// payment, and calling again for it changes nothing.
        /// </summary>
        public void AtualizarPagamento(int codigoItemPedido, int codigoPagamento)
        {
            try
            {
                objCommand.CommandText = "update ItensPedido set " +
                    "  CodigoPagamento = @CodigoPagamento " +
                    "where " +
                    "  Codigo = @Codigo and " +
                    "  CodigoPagamento is null ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigoItemPedido;
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = codigoPagamento;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Links many items to one payment in a single update. A null or empty list returns at
        /// once, before any command state is touched.
        /// </summary>
        public void AtualizarPagamentoBulk(List<int> codigosItens, int codigoPagamento)
        {
            if (codigosItens == null || codigosItens.Count == 0)
            {
                return;
            }

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = codigoPagamento;

                // One parameter per id: the list [4, 7] yields @Id0 and @Id1, and the text becomes
                // "IN (@Id0, @Id1)".
                string[] ids = new string[codigosItens.Count];
                for (int i = 0; i < codigosItens.Count; i++)
                {
                    string parameterName = "@Id" + i;
                    ids[i] = parameterName;
                    objCommand.Parameters.Add(parameterName, FbDbType.Integer).Value = codigosItens[i];
                }

                // The "CodigoPagamento IS NULL" condition skips items already linked, so a list
                // mixing paid and unpaid items only updates the unpaid ones.
                objCommand.CommandText = "UPDATE ItensPedido SET CodigoPagamento = @CodigoPagamento WHERE Codigo IN (" + string.Join(", ", ids) + ") AND CodigoPagamento IS NULL";

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Links a PAGAMENTOPARCIAL row to a payment, only while that row has no payment yet.
        /// </summary>
        public void AtualizarPagamentoParcial(int codigoPagamentoParcial, int codigoPagamento)
        {
            try
            {
                objCommand.CommandText = "update PAGAMENTOPARCIAL set " +
                    "  CodigoPagamento = @CodigoPagamento " +
                    "where " +
                    "  Codigo = @Codigo and " +
                    "  CodigoPagamento is null ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigoPagamentoParcial;
                objCommand.Parameters.Add("@CodigoPagamento", FbDbType.Integer).Value = codigoPagamento;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                objConn.Close();
            }
        }
    }
}
