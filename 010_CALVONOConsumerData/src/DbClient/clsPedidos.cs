/*
 * Reads and writes order rows in a Firebird database through the FirebirdSql client, and holds one
 * order's columns as properties. Single-row methods either load those properties from a query or
 * push them into INSERT and UPDATE statements. List and history methods return DataTables or
 * DataSets filled by a data adapter, and some of them reshape the rows afterwards. Across all of
 * the SQL, the sign of Numero decides the kind of order: -2 is labelled Caixa, -1 Balcão, 0 with a
 * Delivery row Delivery, and positive values a mesa or comanda. Every method shares one command,
 * connection, reader and adapter, so each one resets CommandText and Parameters before it runs.
 * Reopening an order chains several private checks, a log entry and an update, and each of these
 * opens and closes the connection on its own.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// The properties are both the input of Inserir, Alterar, TrocarNumero and MarcarFiado and the
    /// output of the load methods, so a loaded instance can be edited and written back. Any
    /// property that a load method does not set keeps its earlier value.
    /// </summary>
    public class clsPedidos : clsConexao
    {
        /// <summary>
        /// The connection text goes to the base. Helper objects created inside methods
        /// (clsPedidoSenha, clsContaCorrente, clsItensPedido, clsLog) are built from Conexao, not
        /// from this instance's connection object.
        /// </summary>
        public clsPedidos(string conexao)
            : base(conexao)
        {

        }

        private int _Codigo;

        public int Codigo
        {
            get { return _Codigo; }
            set { _Codigo = value; }
        }

        private int? codigoColaborador;

        public int? CodigoColaborador
        {
            // Reading turns 0 into null and stores that null back into the field. Inserir, Alterar
            // and MarcarFiado read through this getter, so they send NULL instead of 0: after
            // setting 0, both the getter and the field hold null. Load methods write the field
            // directly, so a 0 read from the database still becomes null on the next read.
            get { return codigoColaborador = codigoColaborador == 0 ? null : codigoColaborador; }
            set { codigoColaborador = value; }
        }

        private int? codigoContatoCliente;

        public int? CodigoContatoCliente
        {
            // Same 0-to-null rule as CodigoColaborador: a stored 0 is returned as null and written
            // back to the field, so the INSERT and UPDATE statements receive NULL for it.
            get { return codigoContatoCliente = codigoContatoCliente == 0 ? null : codigoContatoCliente; }
            set { codigoContatoCliente = value; }
        }

        private DateTime _DataAbertura;

        public DateTime DataAbertura
        {
            get { return _DataAbertura; }
            set { _DataAbertura = value; }
        }

        private DateTime? _DataFechamento;

        /// <summary>
        /// Null means the order is still open, since the open-order queries filter on
        /// DataFechamento IS NULL. Inserir always inserts NULL here, whatever this property holds.
        /// </summary>
        public DateTime? DataFechamento
        {
            get { return _DataFechamento; }
            set { _DataFechamento = value; }
        }

        private int _Numero;

        /// <summary>
        /// The sign of this value selects the order kind in every query: -2 caixa, -1 balcão, 0
        /// delivery, and positive values the mesa or comanda number. VerificarSenhaPedido and
        /// ReabrirPedido branch on the same values.
        /// </summary>
        public int Numero
        {
            get { return _Numero; }
            set { _Numero = value; }
        }

        private string _Nome;

        public string Nome
        {
            get { return _Nome; }
            set { _Nome = value; }
        }

        private decimal _SubtotalPago;

        public decimal SubtotalPago
        {
            get { return _SubtotalPago; }
            set { _SubtotalPago = value; }
        }

        private decimal _TotalServico;

        public decimal TotalServico
        {
            get { return _TotalServico; }
            set { _TotalServico = value; }
        }

        /// <summary>
        /// Inserir writes null as database NULL. A set value is sent as a decimal with precision 16
        /// and scale 4.
        /// </summary>
        public decimal? PercentualTaxaServico { get; set; }

        private decimal _ValorTotalItens;

        public decimal ValorTotalItens
        {
            get { return _ValorTotalItens; }
            set { _ValorTotalItens = value; }
        }

        private decimal _TotalDesconto;

        public decimal TotalDesconto
        {
            get { return _TotalDesconto; }
            set { _TotalDesconto = value; }
        }

        /// <summary>
        /// Only PesquisarPedidoAbertoPorNumero loads this value; the other load methods leave it as
        /// it was.
        /// </summary>
        public decimal TotalDescontoIcmsDeson { get; set; }

        public decimal? PercentualDesconto { get; set; }


        private decimal _ValorEntrega;

        public decimal ValorEntrega
        {
            get { return _ValorEntrega; }
            set { _ValorEntrega = value; }
        }

        private decimal _Total;

        public decimal Total
        {
            get { return _Total; }
            set { _Total = value; }
        }

        private string _NomeColaborador;

        public string NomeColaborador
        {
            get { return _NomeColaborador; }
            set { _NomeColaborador = value; }
        }

        private string _NomeContatoCliente;

        public string NomeContatoCliente
        {
            get { return _NomeContatoCliente; }
            set { _NomeContatoCliente = value; }
        }

        private short? _TipoDocumentoDestinatario;

        public short? TipoDocumentoDestinatario
        {
            get { return _TipoDocumentoDestinatario; }
            set { _TipoDocumentoDestinatario = value; }
        }

        /// <summary>
        /// Inserir and Alterar write the document number as a VarChar parameter of length 20.
        /// Pesquisar and PesquisarNew read it through ReaderToNullString, so a NULL column stays
        /// null here.
        /// </summary>
        private string _NumeroDocumentoDestinatario;

        public string NumeroDocumentoDestinatario
        {
            get { return _NumeroDocumentoDestinatario; }
            set { _NumeroDocumentoDestinatario = value; }
        }

        private short? _NotaEmitida;

        public short? NotaEmitida
        {
            get { return _NotaEmitida; }
            set { _NotaEmitida = value; }
        }

        /// <summary>
        /// VeficaPedido refuses changes while the stored column is "S". SolicitarFechamentoConta is
        /// the method that writes that column.
        /// </summary>
        public string ContaSolicitada { get; set; }
        public DateTime? DataDelete { get; set; }

        /// <summary>
        /// VerificarSenhaPedido fills this after an insert when the sequence applies to the order
        /// kind. Pesquisar and PesquisarNew load it from the stored column.
        /// </summary>
        public int? Senha { set; get; }

        public string ImpressaoSolicitada { get; set; }
        public int QuantidadePessoas { get; set; }

        /// <summary>
        /// Creates a new open order row from the current properties, stores the generated key in
        /// Codigo, then may assign a Senha. The totals start at zero and DataFechamento at NULL,
        /// whatever the properties hold. versao and qtdPedidosMes are used only for the
        /// free-version limit.
        /// </summary>
        public void Inserir(global::Consumer.Common.Versoes.IVersaoConsumer versao, int qtdPedidosMes, string maquinaIdFull)
        {
            try
            {
                // Only the free edition is limited, and the test is strict. With
                // NumeroMaximoPedidosMes at 100, a qtdPedidosMes of 100 passes and 101 throws,
                // before any SQL runs.
                if (versao.TipoVersao == global::Consumer.Common.Versoes.TipoVersaoEnum.Gratis)
                {
                    if (versao.NumeroMaximoPedidosMes < qtdPedidosMes)
                    {
                        // This exception goes through the catch below, which wraps it again with
                        // the same message. The finally still closes the connection.
                        throw new Exception("Você atingiu o limite de pedidos do mês na versão grátis. Adquira a versão premium para obter todos os recursos."); ;
                    }
                }

                // RETURNING Codigo makes Firebird return the generated key as the single result,
                // which ExecuteScalar reads below. The four totals are fixed at 0 here instead of
                // being taken from the properties.
                objCommand.CommandText = @"INSERT INTO Pedidos 
                                            (CodigoColaborador, DataAbertura, DataFechamento, Numero, Nome, SubtotalPago, TotalServico, ValorTotalItens, TotalDesconto, CodigoContatoCliente,
                                             TipoDocumentoDestinatario, NumeroDocumentoDestinatario, 
                                             NotaEmitida, MaquinaIdFull, PercentualTaxaServico ) 
                                            VALUES 
                                            (@CodigoColaborador, @DataAbertura, NULL, @Numero, @Nome, 0, 0, 0, 0, @CodigoContatoCliente,
                                             @TipoDocumentoDestinatario, @NumeroDocumentoDestinatario,
                                             @NotaEmitida, @MaquinaIdFull, @PercentualTaxaServico ) RETURNING Codigo";

                // The command object is shared by all methods, so parameters left by an earlier
                // call must be removed before these are added.
                objCommand.Parameters.Clear();
                // CodigoColaborador and CodigoContatoCliente are read through their getters, so a
                // 0 reaches the row as NULL.
                objCommand.Parameters.Add("@CodigoColaborador", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoColaborador;
                // DataAbertura is sent as TimeStamp. ObterQuantidadePedidos counts orders by this
                // column, and the history search filters on it by default.
                objCommand.Parameters.Add("@DataAbertura", FirebirdSql.Data.FirebirdClient.FbDbType.TimeStamp).Value = DataAbertura;
                objCommand.Parameters.Add("@Numero", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = Numero;
                objCommand.Parameters.Add("@Nome", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Nome;
                objCommand.Parameters.Add("@CodigoContatoCliente", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContatoCliente;
                objCommand.Parameters.Add("@TipoDocumentoDestinatario", FirebirdSql.Data.FirebirdClient.FbDbType.SmallInt).Value = TipoDocumentoDestinatario;
                objCommand.Parameters.Add("@NumeroDocumentoDestinatario", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar, 20).Value = NumeroDocumentoDestinatario;
                objCommand.Parameters.Add("@NotaEmitida", FirebirdSql.Data.FirebirdClient.FbDbType.SmallInt).Value = NotaEmitida;
                // This parameter has no explicit type; AddWithValue lets the provider infer it
                // from the string value.
                objCommand.Parameters.AddWithValue("@MaquinaIdFull", maquinaIdFull);

                // The parameter is created holding DBNull, so a missing percentage is stored as
                // NULL. A value is written only when the nullable has one: 10.5, for example, goes
                // out as DECIMAL(16,4) 10.5000.
                var p = objCommand.Parameters.Add("@PercentualTaxaServico", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal);
                p.Precision = 16;
                p.Scale = 4;
                p.Value = DBNull.Value;

                if (PercentualTaxaServico.HasValue)
                    p.Value = PercentualTaxaServico.Value;

                // The connection opens only after the limit check and all parameters are in place,
                // and the finally closes it again.
                objConn.Open();
                // Convert turns the returned key object into Codigo, which VerificarSenhaPedido
                // then receives.
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // Any failure, including the free-version limit, is thrown again with the same
                // message and with the original as inner exception.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }

            // This runs after the finally has closed the connection, and only when the insert did
            // not throw, because an exception leaves the method before this line.
            VerificarSenhaPedido(Codigo);
        }

        /// <summary>
        /// Decides whether a sequence number (Senha) is drawn for the order. The decision uses this
        /// instance's Numero, not the codPedido argument. The settings come from
        /// clsPedidoSenha.Pesquisar: nothing happens unless Utilizar is "S", and then Modulos must
        /// contain the letter that matches the order kind.
        /// </summary>
        public void VerificarSenhaPedido(int codPedido)
        {
            try
            {
                clsPedidoSenha senha = new clsPedidoSenha(Conexao);
                senha.Pesquisar();

                if (senha.Utilizar == "S")
                {

                    bool incrementarSenha = false;

                    // Each order kind needs its own letter: positive Numero needs "M", -1 needs
                    // "B", 0 needs "D" and -2 needs "C". For example, Numero 7 with "M" in Modulos
                    // draws a number, while Numero -3 matches no branch and never does.
                    if (Numero > 0)
                        if (senha.Modulos.Contains("M"))
                            incrementarSenha = true;

                    if (Numero == -1)
                        if (senha.Modulos.Contains("B"))
                            incrementarSenha = true;

                    if (Numero == 0)
                        if (senha.Modulos.Contains("D"))
                            incrementarSenha = true;

                    if (Numero == -2)
                        if (senha.Modulos.Contains("C"))
                            incrementarSenha = true;

                    if (incrementarSenha)
                    {
                        // Incrementar receives the order key, and its result becomes this
                        // instance's Senha. This class keeps the returned value only in the
                        // property.
                        Senha = senha.Incrementar(codPedido);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

        }

        /// <summary>
        /// Writes the editable fields of an existing order, found by Codigo, from the current
        /// properties. Numero, the dates and the totals are left untouched; TrocarNumero and
        /// AtualizarTaxasDescontos cover some of those.
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText = @"UPDATE Pedidos SET 
                                            CodigoColaborador=@CodigoColaborador,
                                            Nome=@Nome,
                                            SubtotalPago=@SubtotalPago,
                                            CodigoContatoCliente=@CodigoContatoCliente, 
                                            TipoDocumentoDestinatario = @TipoDocumentoDestinatario, 
                                            NumeroDocumentoDestinatario = @NumeroDocumentoDestinatario, 
                                            NotaEmitida = @NotaEmitida,
                                            QuantidadePessoas = @QuantidadePessoas
                                            WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoColaborador", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoColaborador;
                objCommand.Parameters.Add("@Nome", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Nome;
                objCommand.Parameters.Add("@SubtotalPago", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = SubtotalPago;
                objCommand.Parameters.Add("@CodigoContatoCliente", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContatoCliente;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = Codigo;
                objCommand.Parameters.Add("@TipoDocumentoDestinatario", FirebirdSql.Data.FirebirdClient.FbDbType.SmallInt).Value = TipoDocumentoDestinatario;
                objCommand.Parameters.Add("@NumeroDocumentoDestinatario", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar, 20).Value = NumeroDocumentoDestinatario;
                objCommand.Parameters.Add("@NotaEmitida", FirebirdSql.Data.FirebirdClient.FbDbType.SmallInt).Value = NotaEmitida;
                // QuantidadePessoas is an int property but is sent as SmallInt, so the provider
                // converts it to the smaller type.
                objCommand.Parameters.Add("@QuantidadePessoas", FirebirdSql.Data.FirebirdClient.FbDbType.SmallInt).Value = QuantidadePessoas;

                objConn.Open();
                // The affected-row count is ignored, so an unknown Codigo updates nothing and
                // raises no error.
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
        /// The same single-column update that Alterar performs, but driven by arguments. It needs
        /// no loaded instance and ignores every property.
        /// </summary>
        public void AlterarQuantidadePessoas(int CodigoPedido, int qtdPessoas)
        {
            try
            {
                objCommand.CommandText = @"UPDATE Pedidos SET QuantidadePessoas = @QuantidadePessoas
                                            WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@QuantidadePessoas", FirebirdSql.Data.FirebirdClient.FbDbType.SmallInt).Value = qtdPessoas;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoPedido;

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
        /// Writes collaborator, name and paid subtotal taken from this object's properties, plus the
        /// credit contact, for the row identified by CodigoPedido.
        /// </summary>
        public void MarcarFiado(int CodigoPedido, int CodigoContato)
        {
            // The credit contact is written to CodigoContatoFiado. ListarFiado, PesquisarFiado and
            // the history STATUS test for 'FF' all read that column.
            try
            {
                objCommand.CommandText = @"UPDATE Pedidos SET 
                                            CodigoColaborador=@CodigoColaborador,
                                            Nome=@Nome,
                                            SubtotalPago=@SubtotalPago,
                                            CodigoContatoFiado=@CodigoContatoFiado
                                            WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoColaborador", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoColaborador;
                objCommand.Parameters.Add("@Nome", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = Nome;
                objCommand.Parameters.Add("@SubtotalPago", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = SubtotalPago;
                objCommand.Parameters.Add("@CodigoContatoFiado", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContato;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoPedido;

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
        /// Moves the order identified by Codigo to the number held in Numero. No occupancy check is
        /// made here, whereas ReabrirPedido consults ListarNumerosOcupados first.
        /// </summary>
        public void TrocarNumero()
        {
            try
            {
                objCommand.CommandText = "UPDATE Pedidos SET Numero=@Numero WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Numero", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = Numero;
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
        /// Adds a credit entry, for the unpaid amount of an order, to the running account of the
        /// credit contact. Nothing is written when CodigoContatoFiado is null, 0 or negative,
        /// because a lifted comparison with null is false.
        /// </summary>
        public void AtualizarContaCorrente(int codigoPedido, int codUsuario, int? CodigoContatoFiado, decimal TotalFaltandoFiado)
        {
            try
            {
                if (CodigoContatoFiado > 0)
                {
                    var objContaCorrente = new clsContaCorrente(Conexao);
                    // PesquisarUltimo is called for the contact and the object is then reused.
                    // Whatever SaldoFinal it leaves becomes SaldoInicial, and the credit is added
                    // on top. Example: SaldoFinal 50.00 and TotalFaltandoFiado 30.00 give
                    // SaldoInicial 50.00 and SaldoFinal 80.00.
                    objContaCorrente.PesquisarUltimo((int)CodigoContatoFiado);

                    objContaCorrente.CodigoCliente = (int)CodigoContatoFiado;
                    objContaCorrente.Credito = TotalFaltandoFiado;
                    // The reused object can still hold values from the earlier lookup, so each
                    // field of the new entry is set explicitly: Debito and CodigoPagamento are
                    // cleared, and the time, user, order and Importado "N" are overwritten.
                    objContaCorrente.Debito = null;
                    objContaCorrente.SaldoInicial = objContaCorrente.SaldoFinal;
                    objContaCorrente.SaldoFinal = objContaCorrente.SaldoInicial + (decimal)objContaCorrente.Credito;
                    objContaCorrente.CodigoPedido = codigoPedido;
                    // The note includes the order key and the credit in format n2, which follows
                    // the current culture. A credit of 30 appears as 30.00 or 30,00, giving for
                    // example "Fiado - pedido nº 123 no valor de R$30,00".
                    objContaCorrente.Observacao = "Fiado - pedido nº " + codigoPedido
                                                  + " no valor de R$" + Convert.ToDecimal(objContaCorrente.Credito).ToString("n2");

                    objContaCorrente.CodigoPagamento = null;
                    objContaCorrente.DataHora = DateTime.Now;
                    objContaCorrente.Importado = "N";
                    objContaCorrente.CodigoUsuario = codUsuario;

                    objContaCorrente.Inserir();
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
        /// Loads the discount, service and delivery amounts of one order into a clsTaxaDesconto,
        /// and returns null when the key does not exist. AtualizarTaxasDescontos writes the same
        /// fields back.
        /// </summary>
        public clsTaxaDesconto SelecionarTaxasDescontos(int pedido)
        {

            clsTaxaDesconto _item = null;
            try
            {
                objCommand.CommandText = @"select
	                                        Codigo,
	                                        TotalDesconto,
                                            PercentualDesconto,
	                                        TotalServico,
                                            PercentualTaxaServico,
	                                        ValorEntrega
                                        from
	                                        Pedidos
                                        where
	                                        Codigo = @Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = pedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    _item = new clsTaxaDesconto
                    {
                        Codigo = Convert.ToInt32(objReader["Codigo"]),
                        TotalDesconto = Convert.ToDecimal(objReader["TotalDesconto"]),
                        TotalServico = Convert.ToDecimal(objReader["TotalServico"]),
                        ValorEntrega = Convert.ToDecimal(objReader["ValorEntrega"])
                    };

                    // The two percentages may be NULL in the table. When they are, they are not
                    // assigned and keep the new object's defaults. The three amounts go through
                    // Convert and need a value.
                    if (!objReader.IsDBNull(objReader.GetOrdinal("PercentualDesconto")))
                        _item.PercentualDesconto = Convert.ToDecimal(objReader["PercentualDesconto"]);

                    if (!objReader.IsDBNull(objReader.GetOrdinal("PercentualTaxaServico")))
                        _item.PercentualTaxaServico = Convert.ToDecimal(objReader["PercentualTaxaServico"]);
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
            return _item;
        }

        /// <summary>
        /// Writes the five discount, service and delivery fields, but only while the order is still
        /// open. Both statements run on one open connection.
        /// </summary>
        public void AtualizarTaxasDescontos(clsTaxaDesconto taxaDesconto)
        {
            try
            {
                objConn.Open();
                objCommand.Parameters.Clear();

                // ExecuteScalar returns 1 for a closed order and null when the order is open or
                // missing. Convert.ToInt32(null) is 0, so open and missing orders both go on to
                // the update, which matches no row when the order is missing.
                objCommand.CommandText = "SELECT 1 FROM Pedidos WHERE Codigo = @Codigo and DataFechamento is not null ";
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = taxaDesconto.Codigo;

                if (Convert.ToInt32(objCommand.ExecuteScalar()) > 0)
                    return;

                objCommand.CommandText = @"UPDATE Pedidos SET 
                                            TotalDesconto = @TotalDesconto, 
                                            PercentualDesconto = @PercentualDesconto, 
                                            TotalServico = @TotalServico, 
                                            PercentualTaxaServico = @PercentualTaxaServico, 
                                            ValorEntrega = @ValorEntrega
                                        WHERE Codigo = @Codigo ";

                // Parameters are cleared again because the SELECT left @Codigo in the shared
                // collection; it is added back together with the others.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = taxaDesconto.Codigo;
                objCommand.Parameters.Add("@TotalDesconto", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = taxaDesconto.TotalDesconto;
                objCommand.Parameters.Add("@PercentualDesconto", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = taxaDesconto.PercentualDesconto;
                objCommand.Parameters.Add("@TotalServico", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = taxaDesconto.TotalServico;
                objCommand.Parameters.Add("@PercentualTaxaServico", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = taxaDesconto.PercentualTaxaServico;
                objCommand.Parameters.Add("@ValorEntrega", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = taxaDesconto.ValorEntrega;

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
        /// The same closed-order gate as AtualizarTaxasDescontos, written as a positive test. The
        /// update runs only when the SELECT yields nothing (0 after Convert), so a closed order
        /// keeps its delivery value without any error.
        /// </summary>
        public void AtualizarValorEntrega(int pedido, decimal valorEntrega)
        {
            try
            {
                objConn.Open();
                objCommand.Parameters.Clear();

                objCommand.CommandText = "SELECT 1 FROM Pedidos WHERE Codigo = @Codigo and DataFechamento is not null ";
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = pedido;

                if (Convert.ToInt32(objCommand.ExecuteScalar()) == 0)
                {
                    objCommand.CommandText = @"UPDATE Pedidos SET 
                                            ValorEntrega = @ValorEntrega
                                        WHERE Codigo = @Codigo ";

                    objCommand.Parameters.Clear();
                    objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = pedido;
                    objCommand.Parameters.Add("@ValorEntrega", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = valorEntrega;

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
        /// Loads one order from the vwTodosPedidos view into the backing fields and returns whether
        /// it was found; on false every property keeps its previous value. The fields are written
        /// directly, so the collaborator and client getters still apply their 0-to-null rule
        /// afterwards.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            bool encontrou = false;

            try
            {
                // vwTodosPedidos is a database view. This method depends on it exposing every
                // column read below, including Senha, ContaSolicitada and QuantidadePessoas.
                objCommand.CommandText = @"SELECT * FROM vwTodosPedidos WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigo;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    _Codigo = Convert.ToInt32(objReader["Codigo"]);
                    codigoColaborador = ReaderToNullInt32(objReader["CodigoColaborador"]);
                    _DataAbertura = Convert.ToDateTime(objReader["DataAbertura"]);
                    _DataFechamento = ReaderToNullDateTime(objReader["DataFechamento"]);
                    // ToInt32/ToDecimal here are extension helpers from CALVONO.Common, not
                    // Convert, so NULL handling follows those helpers.
                    _Numero = objReader["Numero"].ToInt32();
                    // Text columns go through object.ToString, so a NULL becomes an empty string
                    // rather than null. NumeroDocumentoDestinatario is the exception: it uses
                    // ReaderToNullString.
                    _Nome = objReader["Nome"].ToString();
                    _SubtotalPago = objReader["SubtotalPago"].ToDecimal();
                    _TotalServico = objReader["TotalServico"].ToDecimal();
                    _ValorTotalItens = objReader["ValorTotalItens"].ToDecimal();
                    _TotalDesconto = objReader["TotalDesconto"].ToDecimal();
                    _ValorEntrega = objReader["ValorEntrega"].ToDecimal();
                    _NomeColaborador = objReader["NomeColaborador"].ToString();
                    _Total = objReader["Total"].ToDecimal();
                    codigoContatoCliente = ReaderToNullInt32(objReader["CodigoContatoCliente"]);
                    _NomeContatoCliente = objReader["NomeContatoCliente"].ToString();
                    _TipoDocumentoDestinatario = ReaderToNullInt16(objReader["TipoDocumentoDestinatario"]);
                    _NumeroDocumentoDestinatario = ReaderToNullString(objReader["NumeroDocumentoDestinatario"]);
                    _NotaEmitida = ReaderToNullInt16(objReader["NotaEmitida"]);
                    ContaSolicitada = objReader["ContaSolicitada"].ToString();
                    DataDelete = ReaderToNullDateTime(objReader["DataDelete"]);
                    // Senha, DataDelete and the document fields are nullable and are read through
                    // the ReaderToNull helpers.
                    Senha = ReaderToNullInt32(objReader["Senha"]);
                    QuantidadePessoas = objReader["QuantidadePessoas"].ToInt32();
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
        /// Returns the name of an order's credit contact. The LEFT JOIN with COALESCE gives an
        /// empty string when the order has no such contact. A missing order gives no row, which
        /// ExecuteScalar reports as null. Both cases end as "".
        /// </summary>
        public string PesquisarFiado(int codigo)
        {
            string fiadoParaCliente = "";

            try
            {
                objCommand.CommandText = @"SELECT COALESCE(Contatos.Nome, '') Nome FROM Pedidos 
                                            LEFT JOIN Contatos ON Pedidos.CodigoContatoFiado = Contatos.Codigo
                                            WHERE Pedidos.Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigo;
                objConn.Open();

                var result = objCommand.ExecuteScalar();

                if (result != null)
                {
                    fiadoParaCliente = result.ToString();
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

            return fiadoParaCliente;

        }

        /// <summary>
        /// Looks for an open order on a positive number and fills this instance's properties when
        /// one is found. A numero of 0 or below finds nothing, because of the Numero &gt; 0 filter.
        /// vwPedidos in this SQL is a database view, not the static text of the same name further
        /// down.
        /// </summary>
        public bool PesquisarPedidoAbertoPorNumero(int numero)
        {
            bool encontrou = false;
            try
            {
                objCommand.CommandText = @"SELECT * FROM vwPedidos 
                                            WHERE DataFechamento IS NULL 
                                            AND Numero > 0 
                                            AND Numero = @Numero
                                        ";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Numero", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = numero;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    // Unlike Pesquisar, the values go through the property setters and Convert,
                    // and only this subset is loaded. Senha, NotaEmitida, ContaSolicitada,
                    // QuantidadePessoas and the document fields keep whatever the instance held
                    // before.
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoColaborador = ReaderToNullInt32(objReader["CodigoColaborador"]);
                    DataAbertura = Convert.ToDateTime(objReader["DataAbertura"]);
                    DataFechamento = ReaderToNullDateTime(objReader["DataFechamento"]);
                    Numero = Convert.ToInt32(objReader["Numero"]);
                    Nome = objReader["Nome"].ToString();
                    SubtotalPago = Convert.ToDecimal(objReader["SubtotalPago"]);
                    TotalServico = Convert.ToDecimal(objReader["TotalServico"]);
                    ValorTotalItens = Convert.ToDecimal(objReader["ValorTotalItens"]);
                    TotalDesconto = Convert.ToDecimal(objReader["TotalDesconto"]);
                    TotalDescontoIcmsDeson = Convert.ToDecimal(objReader["TotalDescontoIcmsDeson"]);
                    ValorEntrega = Convert.ToDecimal(objReader["ValorEntrega"]);
                    NomeColaborador = objReader["NomeColaborador"].ToString();
                    Total = Convert.ToDecimal(objReader["Total"]);
                    CodigoContatoCliente = ReaderToNullInt32(objReader["CodigoContatoCliente"]);
                    NomeContatoCliente = objReader["NomeContatoCliente"].ToString();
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
        /// Lists open balcão (-1) and numbered orders, leaving out deleted ones and tags M-NV and
        /// M-C. Item totals and attendants are aggregated per order, and a display title is added
        /// afterwards in memory.
        /// </summary>
        public DataTable ListarPedidosAbertos()
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                // Atendentes joins, with ', ', the distinct names of the collaborators on
                // non-deleted items, falling back to the order's collaborator and then to 'Nao
                // Informado'. Total sums quantity times price after casting each product to
                // DECIMAL(14,2), and orders without items get 0 through COALESCE.
                objCommand.CommandText = @"SELECT        
        p.Codigo, p.CodigoColaborador, p.DataAbertura,
        p.DataFechamento, p.Numero, p.Nome, p.Senha,
        p.SubtotalPago, p.TotalServico, p.ValorTotalItens,
        p.TotalDesconto, p.CodigoContatoFiado, p.ValorEntrega,
        p.CodigoContatoCliente, p.Tag, p.TipoDocumentoDestinatario,
		p.NumeroDocumentoDestinatario, p.NotaEmitida, p.ContaSolicitada, p.QuantidadePessoas, 
        ContatoCliente.Nome AS NomeContatoCliente, c1.Nome AS NomeColaborador,
        LIST(distinct coalesce(c2.Nome, coalesce(c1.Nome, 'Nao Informado')), ', ') as Atendentes,        
        COALESCE(SUM(CAST(i.Quantidade * i.ValorUnitario AS DECIMAL(14, 2))), 0) Total,
        '' AS TituloPedido        
    FROM Pedidos p
        LEFT JOIN ItensPedido i ON p.Codigo = i.CodigoPedido AND i.DATADELETE IS NULL
        LEFT JOIN Contatos c1 ON p.CodigoColaborador = c1.Codigo
        LEFT JOIN Contatos c2 ON i.CodigoColaborador = c2.Codigo
        LEFT JOIN Contatos ContatoCliente ON p.CodigoContatoCliente = ContatoCliente.Codigo
    WHERE
        p.TAG NOT IN('M-NV', 'M-C')
        AND p.DATADELETE IS NULL
        AND DataFechamento IS NULL 
        AND (p.Numero = -1 OR p.Numero > 0)
    GROUP BY
        Codigo, CodigoColaborador, DataAbertura, DataFechamento,
        p.Numero, Nome, Senha, SubtotalPago, TotalServico, ValorTotalItens, TotalDesconto,
        CodigoContatoFiado, ValorEntrega, CodigoContatoCliente, Tag,
        TipoDocumentoDestinatario, NumeroDocumentoDestinatario, NotaEmitida,
        ContaSolicitada, QuantidadePessoas, NomeColaborador, NomeContatoCliente
    ORDER BY p.Numero";

                // The adapter opens a closed connection for the fill and closes it again
                // afterwards, which is why this method has no explicit Open or Close.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                //atualiza a descrição do título do pedido
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // TituloPedido is set only in memory. A positive number gives the
                        // mesa-or-comanda setting text followed by the number (for Numero 12, the
                        // setting text then "12"), and -1 gives "Balcão". The query has already
                        // limited the rows to these two cases.
                        if (row["Numero"].ToInt32() > 0)
                            row["TituloPedido"] = string.Format("{0} {1}", clsParametros.MesaOuComandaDescricao, row["Numero"]);
                        else if (row["Numero"].ToInt32() == -1)
                            row["TituloPedido"] = "Balcão";
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns each number held by open, non-deleted orders that have a positive number: the
        /// order's own Numero plus every number attached through PedidoMesas. UNION ALL keeps
        /// repeats, so one order can appear once per attached number. VerificarMesaPedidoDisponivel
        /// searches this table.
        /// </summary>
        public DataTable ListarNumerosOcupados()
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT Codigo, Numero FROM " +
                                            "(SELECT Codigo, Numero FROM Pedidos WHERE DataFechamento IS NULL AND Numero > 0 AND DataDelete IS NULL" +
                                            " UNION ALL " +
                                            "SELECT Pedidos.Codigo, PedidoMesas.Numero FROM Pedidos JOIN PedidoMesas ON" +
                                            " Pedidos.Codigo = PedidoMesas.CodigoPedido" +
                                            " WHERE Pedidos.DataFechamento IS NULL AND Pedidos.Numero > 0" +
                                            " AND DataDelete IS NULL" +
                                            " ) AS tmp ORDER BY Numero";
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
        /// Same as ListarNumerosOcupados but only with each order's own Numero, leaving out the
        /// numbers attached through PedidoMesas.
        /// </summary>
        public DataTable ListarNumerosOcupadosSemJuncao()
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT Codigo, Numero FROM Pedidos WHERE DataFechamento IS NULL AND Numero > 0 AND DataDelete IS NULL" +
                                            " ORDER BY Numero";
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
        /// Lists delivery orders (Numero 0 with a Delivery row) that are open, plus those closed
        /// within the last ultimasHoras hours, optionally one page at a time, and adds a formatted
        /// duration to each row. A table passed in dtResult is emptied and refilled, so callers can
        /// keep binding to the same instance.
        /// </summary>
        public DataTable ListarPedidosAbertosDelivery(int ultimasHoras, DataTable dtResult = null, int pagina = 0, int limitePagina = 0)
        {
            // Clear removes the rows but keeps the columns, so a reused table keeps its schema.
            // Only a newly created table is named Delivery.
            if (dtResult != null)
                dtResult.Clear();

            var dt = dtResult ?? new DataTable("Delivery");

            try
            {
                objCommand.Parameters.Clear();

                string whereDataFechamento = "";

                // With ultimasHoras at 3 and the clock at 15:00, the extra OR admits orders closed
                // at or after 12:00. With 0 or less, only open orders are returned.
                if (ultimasHoras > 0)
                {
                    var dataFechamento = DateTime.Now.AddHours((-1 * ultimasHoras));
                    whereDataFechamento = " OR Pedidos.DataFechamento >= @dataFechamento";
                    objCommand.Parameters.AddWithValue("@dataFechamento", dataFechamento);
                }

                string paginacao = "";
                // Paging uses Firebird FIRST/SKIP placed right after SELECT. With pagina 3 and
                // limitePagina 20 the text is FIRST 20 SKIP 40, page 1 is just FIRST 20, and a
                // value of 0 or below in either argument returns every row.
                if (pagina > 0 && limitePagina > 0)
                {
                    if (pagina > 1)
                        paginacao = string.Format(" FIRST {0} SKIP {1} ", limitePagina, (limitePagina * (pagina - 1)));
                    else
                        paginacao = string.Format(" FIRST {0} ", limitePagina);
                }

                // ORIGEM is the PEDIDOORIGEM description when there is no integration record, and
                // otherwise a fixed label chosen by PROVIDERORIGIN. Duracao is an empty column
                // filled by the loop below. AGENDADOPARA repeats ENTREGAPREVISTAEM only when
                // AGENDADO is 1. VALORITENSCOMENTREGA adds the delivery charge, with NULL counted
                // as 0, to the item sum cast to DECIMAL(16,4).
                objCommand.CommandText = @"SELECT " + paginacao + @" Pedidos.Codigo,
              Pedidos.CodigoColaborador,
              Pedidos.DataAbertura,
              Pedidos.DataFechamento,
              Pedidos.Numero,
              Pedidos.Nome,
              Pedidos.SubtotalPago,
              Pedidos.TotalServico,
              Pedidos.ValorTotalItens,
              Pedidos.TotalDesconto,
              Pedidos.Senha,
              Contatos.Nome NomeColaborador,
              Delivery.Nome NomeDelivery,
              Delivery.FonePrincipal,
              Delivery.FoneRecados,
              Delivery.FoneCelular,
              Delivery.Endereco,
              DELIVERY.Numero AS EnderecoNumero,
              Delivery.Bairro,
              Delivery.Cidade,
              Delivery.Cep,
              Delivery.Uf,
              Delivery.Frete,
              Delivery.Status,
              Delivery.Observacao,
              Delivery.CodigoContato,
              Delivery.CnpjOuCpf,
              Delivery.RgOuIe,
              TIPOENTREGA.CODIGO as CODIGOTIPOENTREGA, 
              TIPOENTREGA.DESCRICAO as DESCRICAOTIPOENTREGA, 
              IIF(ORDERINTEGRATION.PROVIDERORIGIN IS NULL, PEDIDOORIGEM.DESCRICAO, IIF(ORDERINTEGRATION.PROVIDERORIGIN = 4, 'iFood 2.0', 'DH')) AS ORIGEM,
              Pedidos.VALORENTREGA,
              IIF(PEDIDOS.DataFechamento IS NULL, 'N', 'S') AS StatusPagamento, 
              '' AS Duracao, 
              
              Delivery.PREPAROPREVISTOEM,
              Delivery.PREPAROINICIADOEM, 
              Delivery.PRONTOPARARETIRADAEM, 
              Delivery.SAIUENTREGAEM, 
              Delivery.RETIRADAPREVISTAEM, 
              Delivery.ENTREGAPREVISTAEM, 
              Delivery.ENTREGUEEM,
              Delivery.AGENDADO,

              IIF(Delivery.AGENDADO = 1, Delivery.ENTREGAPREVISTAEM, NULL) AS AGENDADOPARA, 

              PedidoGrupoEntrega.CodigoGrupoEntrega,
              
              COALESCE(SUM(CAST(ItensPedido.Quantidade * ItensPedido.ValorUnitario AS DECIMAL(16, 4))), 0) Total,
              CAST(COALESCE(SUM(CAST(ItensPedido.Quantidade * ItensPedido.ValorUnitario AS DECIMAL(16, 4))), 0) + coalesce(PEDIDOS.ValorEntrega, 0) as decimal(16,4)) as  VALORITENSCOMENTREGA,
              Endereco.LAT,
              Endereco.LON,
              ORDERINTEGRATION.DISPLAYID
         FROM Pedidos
              INNER JOIN Delivery
                      ON Pedidos.Codigo = Delivery.CodigoPedido
              LEFT JOIN Endereco
                      ON Endereco.Codigo = Delivery.CodigoEndereco
			  LEFT JOIN TIPOENTREGA on TIPOENTREGA.CODIGO = Delivery.CODIGOTIPOENTREGA    
              LEFT JOIN PEDIDOORIGEM ON PEDIDOORIGEM.Codigo = Pedidos.CodigoPedidoOrigem 
              LEFT JOIN Contatos
                     ON Pedidos.CodigoColaborador = Contatos.Codigo
              LEFT JOIN ItensPedido
                     ON Pedidos.Codigo = ItensPedido.CodigoPedido AND ItensPedido.DATADELETE IS NULL
              LEFT JOIN PedidoGrupoEntrega
                     ON Pedidos.Codigo = PedidoGrupoEntrega.CodigoPedido
              LEFT JOIN ORDERINTEGRATIONLOCALLINK
                     ON ORDERINTEGRATIONLOCALLINK.LOCALORDERID = Pedidos.Codigo
              LEFT JOIN ORDERINTEGRATION
                     ON ORDERINTEGRATION.ID = ORDERINTEGRATIONLOCALLINK.ORDERINTEGRATIONID
        where
            Pedidos.Numero = 0
            AND Pedidos.DATADELETE IS NULL
            AND (Pedidos.DataFechamento IS NULL " + whereDataFechamento + @")
        GROUP BY Pedidos.Codigo,
                  Pedidos.CodigoColaborador,
                  Pedidos.DataAbertura,
                  Pedidos.DataFechamento,
                  Pedidos.Numero,
                  Pedidos.Nome,
                  Pedidos.SubtotalPago,
                  Pedidos.TotalServico,
                  Pedidos.ValorTotalItens,
                  Pedidos.TotalDesconto,
                  Pedidos.Senha,
                  Contatos.Nome,
                  Delivery.Nome,
                  Delivery.FonePrincipal,
                  Delivery.FoneRecados,
                  Delivery.FoneCelular,
                  Delivery.Endereco,
                  DELIVERY.Numero,
                  Delivery.Bairro,
                  Delivery.Cidade,
                  Delivery.Cep,
                  Delivery.Uf,
                  Delivery.Frete,
                  Delivery.Status,
                  Delivery.Observacao,
                  Delivery.CodigoContato,
                  Delivery.CnpjOuCpf,
                  Delivery.RgOuIe,
                  
                  TIPOENTREGA.CODIGO,
                  TIPOENTREGA.DESCRICAO,
                  ORIGEM,
                  Pedidos.VALORENTREGA,
                  Duracao,

                  Delivery.PREPAROPREVISTOEM,
              Delivery.PREPAROINICIADOEM, 
              Delivery.PRONTOPARARETIRADAEM, 
              Delivery.SAIUENTREGAEM, 
              Delivery.RETIRADAPREVISTAEM, 
              Delivery.ENTREGAPREVISTAEM, 
              Delivery.ENTREGUEEM,
              Delivery.AGENDADO,
              PedidoGrupoEntrega.CodigoGrupoEntrega,
              Endereco.LAT,
              Endereco.LON,
              ORDERINTEGRATION.DISPLAYID

ORDER BY PEDIDOS.DataFechamento, PEDIDOS.Codigo";

                // Fill runs the paged or unpaged text. With a reused dtResult, the rows go into
                // the table that was just cleared.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                // dataAtual is read once, before the loop. A row with a closing time replaces it,
                // and the span from opening to dataAtual is what gets formatted.
                DateTime dataAtual = DateTime.Now;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Upper-case names such as DATAABERTURA and DURACAO find the columns because
                    // DataTable column lookup ignores case when the name is unique.
                    DateTime dataInicial = Convert.ToDateTime(dt.Rows[i]["DATAABERTURA"]);

                    DateTime? dataFinal = null;

                    // DBNull is tested first because Convert.ToDateTime cannot convert it.
                    if (dt.Rows[i]["DATAFECHAMENTO"] != DBNull.Value)
                        dataFinal = Convert.ToDateTime(dt.Rows[i]["DATAFECHAMENTO"]);

                    if (dataFinal != null)
                        dataAtual = dataFinal.Value;

                    var dif = dataAtual.Subtract(dataInicial);

                    // Spans of a day or more include the day count, and hours and minutes always
                    // have two digits. Example: 1 day 2 h 5 min formats as 1.02:05 and ends as
                    // 1.02h05m; 3 h 7 min formats as 03:07 and ends as 03h07m.
                    string timeFormat = dif.Days >= 1 ? @"d'.'hh':'mm" : @"hh':'mm";

                    string duracao = dif.ToString(timeFormat);

                    duracao = duracao.Replace(":", "h") + "m";

                    dt.Rows[i]["DURACAO"] = duracao;
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns open caixa orders (Numero -2) from the vwPedidos view, oldest first. A
        /// codColaborador of 0 returns every collaborator's orders; any other value returns one
        /// collaborator's.
        /// </summary>
        public DataTable ObterPedidoCaixaAberto(int codColaborador = 0)
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();

                if (codColaborador == 0)
                {
                    objCommand.CommandText = @"SELECT * FROM vwPedidos 
                                            WHERE Numero = -2
                                            AND DataFechamento IS NULL";
                }
                else
                {
                    objCommand.CommandText = @"SELECT * FROM vwPedidos 
                                            WHERE Numero = -2
                                            AND DataFechamento IS NULL
                                            AND CodigoColaborador = @CodigoColaborador";
                    objCommand.Parameters.AddWithValue("@CodigoColaborador", codColaborador);
                }

                // The ORDER BY is appended after the branch so that both WHERE variants share it.
                objCommand.CommandText += " ORDER BY DataAbertura";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                // The finally below still runs after this return and closes the connection.
                return dt;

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
        /// Lists orders on credit (with a CodigoContatoFiado) that have no payment row at all,
        /// ordered by closing time. The LEFT JOIN plus Pagamentos.Codigo IS NULL keeps only orders
        /// without payments, so each remaining order yields exactly one row. Soft-deleted payments
        /// still count as payments here.
        /// </summary>
        public DataTable ListarFiado()
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = @"SELECT Pedidos.Codigo,
                                                    Pedidos.DataAbertura,
                                                    Pedidos.DataFechamento,
                                                    Pedidos.Numero,
                                                    Pedidos.TotalServico,
                                                    Pedidos.TotalDesconto,
                                                    Pedidos.ValorTotalItens,
                                                    Pedidos.ValorEntrega,
                                                    Pedidos.CodigoContatoFiado,
                                                    Contatos.Nome,
                                                    Contatos.FonePrincipal,
                                                    Contatos.FoneCelular,
                                                    Contatos.Endereco
                                             FROM Pedidos
                                                INNER JOIN Contatos
                                                   ON Pedidos.CodigoContatoFiado = Contatos.Codigo
                                              LEFT  JOIN Pagamentos ON Pedidos.Codigo = Pagamentos.CodigoPedido
                                            WHERE Pagamentos.Codigo IS NULL
                                            ORDER BY Pedidos.DataFechamento";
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
        /// Moves one item to another order by rewriting its CodigoPedido and setting JUNCAOMESA to
        /// 'S'. When excluir is true, the method only sets Codigo to CodigoPedidoOrigem; nothing is
        /// deleted here.
        /// </summary>
        [Obsolete]
        public void TransferirItem(int CodigoItensPedido, int CodigoPedidoDestino, bool excluir, int CodigoPedidoOrigem)
        {
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoItensPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoItensPedido;
                objCommand.Parameters.Add("@CodigoPedidoDestino", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoPedidoDestino;

                objCommand.CommandText = @"UPDATE ItensPedido SET CodigoPedido=@CodigoPedidoDestino, JUNCAOMESA='S' WHERE Codigo=@CodigoItensPedido";

                objConn.Open();

                objCommand.ExecuteNonQuery();

                if (excluir)
                    Codigo = CodigoPedidoOrigem;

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
        /// Builds a customer's recent closed orders, with their items, as a DataSet of two tables
        /// linked by the relation Itens. The orders come from two sources merged by UNION:
        /// non-delivery orders where the contact is the client, and delivery orders where the
        /// contact is on the Delivery row.
        /// </summary>
        public DataSet ObterHistoricoPedidos(int CodigoContato, int qtd)
        {
            var ds = new DataSet();
            var dtPedidos = new DataTable();
            var dtItensPedidos = new DataTable();

            try
            {
                objCommand.Parameters.Clear();

                // qtd and CodigoContato are integers concatenated into the text. FIRST qtd,
                // applied after ORDER BY DataFechamento DESC, keeps the qtd most recently closed
                // orders.
                string Comando = @"SELECT FIRST " + qtd + @" Codigo,
                                                        DataAbertura,
                                                        DataFechamento,
		                                                TotalServico,
                                                        TotalDesconto,
                                                        ValorTotalItens,
                                                        ValorEntrega,
                                                        TotalPagar,
                                                        Tipo,
		                                                Numero
                                                  FROM (" + Environment.NewLine;

                // TotalPagar is items plus service plus delivery minus discount: 100 + 10 + 5 - 8
                // = 107. Numero <> 0 keeps delivery-numbered rows out of this half, and Tipo
                // starts empty so the code can fill it.
                Comando += @"SELECT 
	                                        Pedidos.Codigo, 
	                                        Pedidos.DataAbertura, 
	                                        Pedidos.DataFechamento,
		                                    Pedidos.TotalServico,
                                            Pedidos.TotalDesconto,
                                            Pedidos.ValorTotalItens,
                                            Pedidos.ValorEntrega,
                                            " + Environment.NewLine + @"CAST((ValorTotalItens + TotalServico + ValorEntrega - TotalDesconto) AS DECIMAL(16, 4)) AS TotalPagar,
                                            '' AS Tipo,
		                                    Numero" + Environment.NewLine + @"FROM Pedidos
                                     WHERE Pedidos.CodigoContatoCliente=" + CodigoContato + " AND Numero <> 0 " +
                                        @" AND Pedidos.DataFechamento IS NOT NULL " + Environment.NewLine + "UNION " + Environment.NewLine;

                // Delivery orders get Tipo 'Delivery' already in SQL. UNION removes rows that are
                // identical in every column.
                Comando += @"SELECT Pedidos.Codigo, 
	                                        Pedidos.DataAbertura, 
	                                        Pedidos.DataFechamento, 
		                                    Pedidos.TotalServico,
                                            Pedidos.TotalDesconto,
                                            Pedidos.ValorTotalItens,
                                            Pedidos.ValorEntrega,
                                            " + Environment.NewLine + @"CAST((ValorTotalItens + TotalServico + ValorEntrega - TotalDesconto) AS DECIMAL(16, 4)) AS TotalPagar,
                                            'Delivery' AS Tipo,
		                                    Numero" + Environment.NewLine + @" FROM Pedidos 
                                            INNER JOIN Delivery ON Pedidos.Codigo = Delivery.CodigoPedido " + Environment.NewLine +
                                            @"WHERE Delivery.CodigoContato=" + CodigoContato + " AND Pedidos.DataFechamento IS NOT NULL" + Environment.NewLine;

                Comando = Comando + ") AS tmpsql ORDER BY DataFechamento DESC";

                objCommand.CommandText = Comando;

                objAdapter.SelectCommand = objCommand;
                // Fill opens and closes the connection by itself for both queries of this method.
                objAdapter.Fill(dtPedidos);

                // The key list starts with 0 so the IN clause is never empty: orders 12 and 15
                // give "0,12,15".
                string Pedidos = "0";

                for (int i = 0; i < dtPedidos.Rows.Count; i++)
                {
                    Pedidos += "," + dtPedidos.Rows[i]["Codigo"].ToString();

                    // Tipo for the remaining rows: -2 gives Caixa, -1 Balcão, and positive numbers
                    // the mesa-or-comanda setting text. Any other value keeps the empty string.
                    if (Convert.ToInt32(dtPedidos.Rows[i]["Numero"]) == -2)
                        dtPedidos.Rows[i]["Tipo"] = "Caixa";
                    else if (Convert.ToInt32(dtPedidos.Rows[i]["Numero"]) == -1)
                        dtPedidos.Rows[i]["Tipo"] = "Balcão";
                    else if (Convert.ToInt32(dtPedidos.Rows[i]["Numero"]) > 0)
                        dtPedidos.Rows[i]["Tipo"] = clsParametros.MesaOuComandaDescricao;
                }

                //Itens do dtPedidos
                objCommand.Parameters.Clear();
                // Items for every listed order are loaded in one query and tied to their orders
                // later through the DataRelation.
                objCommand.CommandText =
                    @"SELECT CodigoPedido,
                                                Quantidade, Nome, Detalhes, Subtotal 
                                                FROM vwItensPedido WHERE CodigoPedido IN (" + Pedidos +
                    ") ORDER BY Codigo ";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtItensPedidos);

                // The column is added after the Fill and set in code for every row.
                dtItensPedidos.Columns.Add("DESCRICAOPRODUTO", typeof(string));

                for (int i = 0; i < dtItensPedidos.Rows.Count; i++)
                {
                    // DESCRICAOPRODUTO is the item name, with the details in parentheses when
                    // there are any: name X with details Y gives "X (Y)". A NULL Detalhes becomes
                    // "" through ToString and counts as absent.
                    dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = dtItensPedidos.Rows[i]["Nome"];

                    if (dtItensPedidos.Rows[i]["Detalhes"].ToString() != "")
                        dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = dtItensPedidos.Rows[i]["Nome"].ToString() + " (" + dtItensPedidos.Rows[i]["Detalhes"].ToString() + ")";
                }

                ds.Tables.Add(dtPedidos);
                ds.Tables.Add(dtItensPedidos);

                // The relation finds the tables by TableName, which the DataSet assigns when the
                // unnamed tables are added. A DataRelation built this way also adds constraints,
                // so the parent Codigo values must be unique and every item's CodigoPedido must
                // match a listed order.
                ds.Relations.Add(new DataRelation("Itens",
                    ds.Tables[dtPedidos.TableName].Columns["Codigo"],
                    ds.Tables[dtItensPedidos.TableName].Columns["CodigoPedido"]));

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ds;
        }

        /// <summary>
        /// Delivery-only history for one contact, leaving out the order ExcetoCodigoPedido, with
        /// items described as name plus details. The orders kept are the qtd highest keys, not the
        /// latest closing dates. The tables are named Pedidos and ItensPedido, and the relation
        /// finds them by those names.
        /// </summary>
        public DataSet ObterHistoricoPedidosDeliveryOLD(int CodigoContato, int qtd, int ExcetoCodigoPedido)
        {
            DataSet ds = new DataSet();
            DataTable dtPedidos = new DataTable("Pedidos");
            DataTable dtItensPedidos = new DataTable("ItensPedido");

            try
            {
                objCommand.Parameters.Clear();

                objCommand.CommandText = @"SELECT FIRST " + qtd + @" Pedidos.Codigo, Pedidos.DataAbertura, Pedidos.DataFechamento,
                                        Pedidos.TotalServico, Pedidos.TotalDesconto, Pedidos.ValorTotalItens, Pedidos.ValorEntrega 
                                        FROM Pedidos INNER JOIN Delivery ON Pedidos.Codigo = Delivery.CodigoPedido
                                        WHERE Delivery.CodigoContato=@CodigoContato AND Pedidos.Codigo <> @ExcetoCodigoPedido AND Pedidos.DataFechamento IS NOT NULL ORDER BY Pedidos.Codigo DESC";

                objCommand.Parameters.Add("@CodigoContato", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContato;
                objCommand.Parameters.Add("@ExcetoCodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = ExcetoCodigoPedido;

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtPedidos);

                // As in ObterHistoricoPedidos, the leading 0 keeps the IN list valid when no order
                // was found.
                string Pedidos = "0";

                for (int i = 0; i < dtPedidos.Rows.Count; i++)
                {
                    Pedidos += "," + dtPedidos.Rows[i]["Codigo"].ToString();
                }

                //Itens do dtPedidos
                objCommand.Parameters.Clear();
                objCommand.CommandText = @"SELECT Codigo, CodigoPedido, Quantidade, Nome, Detalhes, Subtotal 
                                                FROM vwItensPedido WHERE CodigoPedido IN (" + Pedidos + @") ORDER BY Codigo ";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtItensPedidos);

                dtItensPedidos.Columns.Add("DESCRICAOPRODUTO", typeof(string));

                for (int i = 0; i < dtItensPedidos.Rows.Count; i++)
                {
                    dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = dtItensPedidos.Rows[i]["Nome"];

                    if (dtItensPedidos.Rows[i]["Detalhes"].ToString() != "")
                        dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = dtItensPedidos.Rows[i]["Nome"].ToString() + " (" + dtItensPedidos.Rows[i]["Detalhes"].ToString() + ")";
                }

                ds.Tables.Add(dtPedidos);
                ds.Tables.Add(dtItensPedidos);

                ds.Relations.Add(new DataRelation("Itens",
                    ds.Tables[dtPedidos.TableName].Columns["Codigo"],
                    ds.Tables[dtItensPedidos.TableName].Columns["CodigoPedido"]));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ds;
        }

        //Versão com complementos COM TOTAISPRODUTO
        public DataSet ObterHistoricoPedidosDelivery(int CodigoContato, int qtd, int ExcetoCodigoPedido)
        {
            // Selects orders the same way as ObterHistoricoPedidosDeliveryOLD, but the items table
            // combines two sources and is reordered so that sub-items follow their parent. The
            // orders also carry a constant CodigoPai of -1.
            DataSet ds = new DataSet();
            DataTable dtPedidos = new DataTable("Pedidos");
            DataTable dtItensPedidos = new DataTable("ItensPedido");

            try
            {
                objCommand.Parameters.Clear();


                objCommand.CommandText = @"SELECT FIRST " + qtd + @" Pedidos.Codigo, -1 AS CodigoPai, Pedidos.DataAbertura, Pedidos.DataFechamento,
                                        Pedidos.TotalServico, Pedidos.TotalDesconto, Pedidos.ValorTotalItens, Pedidos.ValorEntrega 
                                        FROM Pedidos INNER JOIN Delivery ON Pedidos.Codigo = Delivery.CodigoPedido
                                        WHERE Delivery.CodigoContato=@CodigoContato AND Pedidos.Codigo <> @ExcetoCodigoPedido AND Pedidos.DataFechamento IS NOT NULL ORDER BY Pedidos.Codigo DESC";

                objCommand.Parameters.Add("@CodigoContato", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoContato;
                objCommand.Parameters.Add("@ExcetoCodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = ExcetoCodigoPedido;

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtPedidos);

                string Pedidos = "0";

                for (int i = 0; i < dtPedidos.Rows.Count; i++)
                {
                    Pedidos += "," + dtPedidos.Rows[i]["Codigo"].ToString();
                }

                //Itens do dtPedidos
                objCommand.Parameters.Clear();
                objCommand.CommandText = @"SELECT Codigo, CodigoPedido, Quantidade, Nome, Detalhes, Subtotal 
                                                FROM vwItensPedido WHERE CodigoPedido IN (" + Pedidos + @") ORDER BY Codigo ";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtItensPedidos);

                dtItensPedidos.Columns.Add("DESCRICAOPRODUTO", typeof(string));
                // Consumer10 records which query a row came from: "N" for rows read from
                // vwItensPedido here, "S" for rows read from ItensPedido by the second Fill.
                dtItensPedidos.Columns.Add("Consumer10", typeof(string));

                // One clsItensPedido is created for the whole loop, and only its
                // FormatarDescricaoProduto is used.
                var objPedidoDet = new clsItensPedido(Conexao);

                for (int i = 0; i < dtItensPedidos.Rows.Count; i++)
                {
                    dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = dtItensPedidos.Rows[i]["Nome"];
                    dtItensPedidos.Rows[i]["Consumer10"] = "N";

                    // These rows take their description from FormatarDescricaoProduto, given the
                    // details and the name. Rows without details keep the plain name.
                    if (dtItensPedidos.Rows[i]["Detalhes"].ToString() != "")
                        dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = objPedidoDet.FormatarDescricaoProduto(dtItensPedidos.Rows[i]["Detalhes"].ToString(), dtItensPedidos.Rows[i]["Nome"].ToString(), false, true);
                }

                objCommand.Parameters.Clear();
                // The second Fill adds rows to the same table, matching columns by name. Subtotal
                // is computed here as quantity times unit price, and only non-deleted items joined
                // to ProdutoDetalhe are read.
                objCommand.CommandText = @"SELECT ItensPedido.Codigo, ItensPedido.CodigoPai, CodigoPedido, Quantidade, NomeProduto AS DESCRICAOPRODUTO, Detalhes, Quantidade * ValorUnitario AS Subtotal, CODIGOPAI, 'S' AS Consumer10 FROM ItensPedido
      INNER JOIN ProdutoDetalhe ON ItensPedido.CodigoProdutoDetalhe = ProdutoDetalhe.Codigo
      WHERE CodigoPedido IN (" + Pedidos + ") AND ItensPedido.DATADELETE IS NULL ORDER BY ItensPedido.Codigo ";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtItensPedidos);

                // Ordem numbers the S rows so that children sort right after their parent. Each S
                // row without CODIGOPAI takes the next number, then every row whose CODIGOPAI
                // equals its CODIGO takes the following ones. Example: top item 10 gets 1, its
                // children 11 and 12 get 2 and 3, and the next top item 13 gets 4. The counter
                // runs across all orders, and the sort puts the order first.
                int Ordem = 1;
                dtItensPedidos.Columns.Add("Ordem", typeof(int));

                for (int i = 0; i < dtItensPedidos.Rows.Count; i++)
                {
                    if (dtItensPedidos.Rows[i]["Consumer10"].ToString() == "S")
                    {
                        if (dtItensPedidos.Rows[i]["CODIGOPAI"] == DBNull.Value)
                        {
                            dtItensPedidos.Rows[i]["Ordem"] = Ordem;
                            Ordem++;
                        }

                        // CODIGOPAIAUX is this row's own item code. The inner loop scans every
                        // row, but rows from the first query have no CODIGOPAI value, so only S
                        // rows can match.
                        int CODIGOPAIAUX = Convert.ToInt32(dtItensPedidos.Rows[i]["CODIGO"]);

                        for (int j = 0; j < dtItensPedidos.Rows.Count; j++)
                        {
                            if (dtItensPedidos.Rows[j]["CODIGOPAI"] != DBNull.Value)
                            {
                                var CODIGOPAI2 = Convert.ToInt32(dtItensPedidos.Rows[j]["CODIGOPAI"]);
                                if (CODIGOPAIAUX == CODIGOPAI2)
                                {
                                    dtItensPedidos.Rows[j]["Ordem"] = Ordem;
                                    Ordem++;
                                }
                            }
                        }

                        // Child rows get a leading " ..." and, like parents, their details in
                        // parentheses: a child named X with details Y becomes " ...X (Y)".
                        if (dtItensPedidos.Rows[i]["CODIGOPAI"] != DBNull.Value)
                        {
                            dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = " ..." + dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"].ToString();
                        }


                        if (dtItensPedidos.Rows[i]["Detalhes"].ToString() != "")
                            dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"] = dtItensPedidos.Rows[i]["DESCRICAOPRODUTO"].ToString() + " (" + dtItensPedidos.Rows[i]["Detalhes"].ToString() + ")";
                    }
                    else
                    {
                        // N rows use their item Codigo as Ordem.
                        dtItensPedidos.Rows[i]["Ordem"] = dtItensPedidos.Rows[i]["Codigo"];
                    }
                }

                //ordena por ordem
                dtItensPedidos.DefaultView.Sort = "CodigoPedido, Ordem";
                // The view's Sort orders by CodigoPedido and then Ordem. ToTable copies the rows
                // in that order into a new table, which replaces the variable before the table is
                // added to the DataSet.
                dtItensPedidos = dtItensPedidos.DefaultView.ToTable();

                ds.Tables.Add(dtPedidos);
                ds.Tables.Add(dtItensPedidos);

                ds.Relations.Add(new DataRelation("Itens",
                    ds.Tables[dtPedidos.TableName].Columns["Codigo"],
                    ds.Tables[dtItensPedidos.TableName].Columns["CodigoPedido"]));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return ds;
        }


        /// <summary>
        /// Counts every order row opened in the given month, deleted ones included, by extracting
        /// year and month from DataAbertura. ano and mes are integers placed into the text; mes 3
        /// counts the orders opened in the third month of ano.
        /// </summary>
        public int ObterQuantidadePedidos(int ano, int mes)
        {
            int Quantidade = 0;

            try
            {
                objCommand.CommandText = $"SELECT COUNT(*) AS Total FROM Pedidos WHERE EXTRACT(YEAR FROM DataAbertura) = {ano} AND EXTRACT(MONTH FROM DataAbertura) = {mes}";
                objCommand.Parameters.Clear();

                objConn.Open();
                Quantidade = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }

            return Quantidade;
        }

        /// <summary>
        /// Counts the item rows of the order in Codigo, so Codigo must be set first. Soft-deleted
        /// items are left out unless incluirMarcadosComoExcluidos is true.
        /// </summary>
        public int ObterQuantidadeItens(bool incluirMarcadosComoExcluidos = false)
        {
            int Quantidade = 0;

            try
            {
                objCommand.CommandText = "select count(*) as Total from ItensPedido where CodigoPedido = @Codigo ";

                // The base text ends with a space after @Codigo, which keeps the appended AND
                // clause apart from it.
                if (!incluirMarcadosComoExcluidos)
                    objCommand.CommandText += "AND DataDelete IS NULL";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Codigo", Codigo);

                objConn.Open();
                Quantidade = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }

            return Quantidade;
        }

        /// <summary>
        /// Returns the PEDIDOORIGEM description for the order in Codigo. When the order has no
        /// origin, ExecuteScalar gives null and the ToString call on it throws, which reaches the
        /// caller as the rewrapped exception.
        /// </summary>
        public string ObterOrigem()
        {
            try
            {
                objCommand.CommandText = "SELECT DESCRICAO FROM PEDIDOS p INNER JOIN PEDIDOORIGEM po ON p.CodigoPedidoOrigem = po.Codigo where p.Codigo = @Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Codigo", Codigo);
                objConn.Open();
                return objCommand.ExecuteScalar().ToString();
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
        /// Searches order history in a date range, with optional status, client and attendant
        /// filters, and returns one row per order with labels, totals and client data. The inner
        /// query reads from the static vwPedidos text used as a derived table, so it sees only
        /// non-deleted orders outside tags M-NV and M-C.
        /// </summary>
        public DataTable PesquisarHistoricoPedidos(DateTime dataHoraInicial, DateTime dataHoraFinal, string status, string cliente, string atendente, bool incluirValorPago = false, bool filtrarPorDataAbertura = true)
        {
            var sb = new StringBuilder();

            DataTable dt = new DataTable();
            // filtrarPorDataAbertura picks the date the range applies to. With false, only orders
            // whose closing date lies inside the range can match.
            string campoWhere = "p.DATAABERTURA";

            if (!filtrarPorDataAbertura)
                campoWhere = "p.DATAFECHAMENTO";

            objCommand.Parameters.Clear();
            sb.AppendLine("SELECT ");
            sb.AppendLine("  CODIGO, NOMECOLABORADOR, ATENDENTES, COLABORADOROUATENDENTES, TOTAL, VALORTOTALITENS, TOTALSERVICO, VALORENTREGA, NUMERO, TOTALDESCONTO, DATAABERTURA, DATAFECHAMENTO, NOTA, SENHA, TOTALPAGAR, VALORTROCO, NOMECLIENTE, TELEFONE, TIPO, STATUS, ORIGEM, OBSERVACAO, NOMECUPOM, OBSERVACACAOPEDIDO, DESCRICAOFORMAPAGAMENTO, COMENTARIOATENDIMENTOQRCODE, DESCRICAOTIPOENTREGA, CODIGOCAIXA");
            // incluirValorPago adds TOTALPAGO and turns the payment columns from NULL placeholders
            // into LIST aggregates. The GROUP BY further down is added only in that case for the
            // same reason.
            if (incluirValorPago)
                sb.AppendLine("  , TOTALPAGO");
            sb.AppendLine(" , Endereco, Bairro, DisplayId, OriginalId, EntregaPrevistaEm ");
            sb.AppendLine("FROM ( ");
            sb.AppendLine("SELECT p.CODIGO, COALESCE(p.NOMECOLABORADOR, 'Nao informado') AS NOMECOLABORADOR, p.ATENDENTES, ");
            sb.AppendLine("        CASE ");
            sb.AppendLine("           WHEN (p.Numero = 0 AND d.CodigoPedido IS NOT NULL) THEN COALESCE(p.NOMECOLABORADOR, 'Nao informado') ");
            sb.AppendLine("           ELSE p.ATENDENTES ");
            sb.AppendLine("        END AS COLABORADOROUATENDENTES, ");
            sb.AppendLine("       COALESCE(p.VALORTOTALITENS,0) AS TOTAL, COALESCE(p.VALORTOTALITENS,0) AS VALORTOTALITENS, COALESCE(p.TOTALSERVICO,0) AS TOTALSERVICO, COALESCE(p.VALORENTREGA,0) AS VALORENTREGA, p.NUMERO, COALESCE(p.TOTALDESCONTO,0) AS TOTALDESCONTO, p.DATAABERTURA, p.DATAFECHAMENTO, COALESCE(pc.NOTA, 0) AS NOTA, p.SENHA, COALESCE(pc.COMENTARIO, null) AS COMENTARIOATENDIMENTOQRCODE, ");
            sb.AppendLine("       COALESCE(p.VALORTROCO,0) AS VALORTROCO,  ");
            // TOTALPAGAR counts each NULL part as 0: items 50, service NULL, delivery 5 and
            // discount 3 give 52.
            sb.AppendLine("       CAST(( COALESCE(p.VALORTOTALITENS,0) + COALESCE(p.TotalServico,0) + COALESCE(p.ValorEntrega,0) - COALESCE(p.TotalDesconto,0) ) AS DECIMAL(16, 4)) TOTALPAGAR,");
            // Client name and phone come from the credit contact first, then the order's client,
            // then the Delivery row, and otherwise 'Nao informado'. The phone follows whichever
            // name was found.
            sb.AppendLine("       CASE");
            sb.AppendLine("          WHEN f.Nome IS NOT NULL THEN f.Nome ");
            sb.AppendLine("          WHEN c.Nome IS NOT NULL THEN c.Nome ");
            sb.AppendLine("          WHEN d.Nome IS NOT NULL THEN d.Nome ");
            sb.AppendLine("          ELSE 'Nao informado' ");
            sb.AppendLine("       END AS NOMECLIENTE, ");
            sb.AppendLine("       CASE");
            sb.AppendLine("          WHEN f.Nome IS NOT NULL THEN f.FonePrincipal ");
            sb.AppendLine("          WHEN c.Nome IS NOT NULL THEN c.FonePrincipal ");
            sb.AppendLine("          WHEN d.Nome IS NOT NULL THEN d.FonePrincipal ");
            sb.AppendLine("          ELSE 'Nao informado' ");
            sb.AppendLine("       END AS TELEFONE, ");
            sb.AppendLine("       CASE");
            sb.AppendLine("          WHEN p.Numero = -2 THEN 'Caixa' ");
            sb.AppendLine("          WHEN p.Numero = -1 THEN 'Balcao' ");
            sb.AppendLine("          WHEN (p.Numero = 0 AND d.CodigoPedido IS NOT NULL) THEN 'Delivery' ");
            sb.AppendLine("          ELSE 'Mesa/Comanda'");
            sb.AppendLine("       END AS TIPO, ");
            // STATUS codes: FF when a credit contact is set, FP when the order is closed, EA
            // otherwise. FF takes priority even for closed orders.
            sb.AppendLine("       CASE");
            sb.AppendLine("          WHEN p.CodigoContatoFiado IS NOT NULL THEN 'FF' ");
            sb.AppendLine("          WHEN p.DataFechamento IS NOT NULL THEN 'FP' ");
            sb.AppendLine("          ELSE 'EA'");
            sb.AppendLine("       END AS STATUS, ");
            // Without an integration record, ORIGEM is the order origin description or 'Nao
            // informado'. With one, it is the provider name from the provider table dhp, or 'DH'
            // when no name is found.
            sb.AppendLine("       IIF(oi.PROVIDERORIGIN IS NULL, COALESCE(o.DESCRICAO, 'Nao informado'), IIF(NOT dhp.NAME IS NULL, dhp.NAME, 'DH')) AS ORIGEM,  ");
            sb.AppendLine("       d.OBSERVACAO, cup.NOME as NOMECUPOM, pedidoFull.Nome AS OBSERVACACAOPEDIDO, " + (incluirValorPago ? "LIST(DISTINCT FORMASPAGAMENTO.DESCRICAO, ', ')" : "NULL") + " AS DESCRICAOFORMAPAGAMENTO ");
            sb.AppendLine("       , te.DESCRICAO AS DESCRICAOTIPOENTREGA, " + (incluirValorPago ? "LIST(DISTINCT pg.CODIGOCAIXA, ', ')" : "NULL") + " AS CODIGOCAIXA ");
            if (incluirValorPago)
                sb.AppendLine("       , SUM(pg.VALOR) AS TOTALPAGO ");

            // Address and district come from the Delivery row when there is one, otherwise from
            // the client contact.
            sb.AppendLine("    ,IIF(d.CODIGOPEDIDO IS NOT NULL, d.ENDERECO || ' ' || d.NUMERO, c.ENDERECO || ' ' || c.NUMERO) AS ENDERECO, ");
            sb.AppendLine("    IIF(d.CODIGOPEDIDO IS NOT NULL, d.BAIRRO, c.BAIRRO) AS BAIRRO, ");
            sb.AppendLine("    d.EntregaPrevistaEm, ");
            sb.AppendLine(" oi.DisplayId, ");
            // OriginalId falls back to the GUID in the table joined as mdp, and finally to an
            // empty string.
            sb.AppendLine(" IIF(OriginalId IS NOT NULL, OriginalId, IIF(mdp.CODIGOPEDIDOMELDANIA IS NOT NULL, mdp.GUIDPEDIDOMELDANIA, '')) as OriginalId ");
            // vwPedidos here is the private static text at the end of the class, pasted in as a
            // subquery, not a database object.
            sb.AppendLine("FROM (" + vwPedidos + ") AS p");
            sb.AppendLine("  INNER JOIN PEDIDOS pedidoFull ON p.CODIGO = pedidoFull.CODIGO ");
            sb.AppendLine("  LEFT JOIN Contatos AS c ON p.CodigoContatoCliente = c.Codigo ");
            sb.AppendLine("  LEFT JOIN Delivery AS d ON p.Codigo = d.CodigoPedido ");
            sb.AppendLine("  LEFT JOIN Contatos AS f ON p.CodigoContatoFiado = f.Codigo ");
            sb.AppendLine("  LEFT JOIN PedidoCardapio AS pc ON pc.CodigoPedido = p.Codigo ");
            sb.AppendLine("  LEFT JOIN PedidoOrigem AS o ON pedidoFull.CodigoPedidoOrigem = o.Codigo ");
            sb.AppendLine("  LEFT JOIN TIPOENTREGA AS te ON d.CODIGOTIPOENTREGA = te.CODIGO ");
            if (incluirValorPago)
            {
                // Only non-deleted payments are joined, so TOTALPAGO and the payment lists leave
                // deleted ones out.
                sb.AppendLine("  LEFT JOIN Pagamentos AS pg ON p.CODIGO = pg.CODIGOPEDIDO AND (pg.CODIGO IS NULL OR (pg.CODIGO IS NOT NULL	AND pg.DATADELETE IS NULL))");
                sb.AppendLine("  LEFT JOIN FORMASPAGAMENTO ON FORMASPAGAMENTO.CODIGO = pg.CODIGOFORMAPAGAMENTO");
            }
            sb.AppendLine("  left join CUPOM cup on cup.CODIGO = pedidoFull.CODIGOCUPOM ");
            sb.AppendLine("LEFT JOIN ORDERINTEGRATIONLOCALLINK oill ON oill.LOCALORDERID = p.Codigo ");
            sb.AppendLine("LEFT JOIN ORDERINTEGRATION oi ON oi.ID = oill.ORDERINTEGRATIONID ");
            sb.AppendLine("LEFT JOIN DELIVERYHUBPROVIDER dhp ON dhp.ID = oi.PROVIDERORIGIN ");
            sb.AppendLine("LEFT JOIN MELDANIAPEDIDO mdp ON mdp.CODIGOPEDIDOCONSUMER = p.CODIGO ");
            sb.AppendLine("WHERE ");
            // Both bounds of the range are inclusive.
            sb.AppendLine("  " + campoWhere + " >= @DataHoraInicial and ");
            sb.AppendLine("  " + campoWhere + " <= @DataHoraFinal ");

            if (incluirValorPago)
            {
                sb.AppendLine("GROUP BY CODIGO, NOMECOLABORADOR, ATENDENTES, COLABORADOROUATENDENTES, ");
                sb.AppendLine("TOTAL, VALORTOTALITENS, TOTALSERVICO, VALORENTREGA, NUMERO,TOTALDESCONTO, DATAABERTURA, DATAFECHAMENTO,  ");
                sb.AppendLine("NOTA, SENHA, TOTALPAGAR, VALORTROCO, NOMECLIENTE, TELEFONE, TIPO, STATUS, ORIGEM, OBSERVACAO, NOMECUPOM, OBSERVACACAOPEDIDO, COMENTARIOATENDIMENTOQRCODE, DESCRICAOTIPOENTREGA, ");
                sb.AppendLine("Endereco, Bairro, DisplayId, OriginalId, EntregaPrevistaEm ");
            }

            // WHERE 1=1 lets each optional filter below begin with AND.
            sb.AppendLine(") AS tmp WHERE 1=1 ");
            objCommand.Parameters.AddWithValue("@DataHoraInicial", dataHoraInicial);
            objCommand.Parameters.AddWithValue("@DataHoraFinal", dataHoraFinal);

            // A null status applies no filter, FT accepts FF or FP, and any other value must equal
            // STATUS exactly.
            if (status != null)
            {
                if (status != "FT")
                {
                    sb.AppendLine(" AND STATUS=@Status ");
                    objCommand.Parameters.AddWithValue("@Status", status);
                }
                else
                {
                    sb.AppendLine(" AND (STATUS = 'FF' OR STATUS = 'FP') ");
                }
            }

            // Client and attendant filters are case-insensitive substring matches: cliente "Ana"
            // becomes the pattern %ana% against the lowered name. ATENDENTES in the static text is
            // the name of the order's collaborator.
            if (cliente != null)
            {
                sb.AppendLine(" AND lower(NOMECLIENTE) LIKE @NomeCliente ");
                objCommand.Parameters.AddWithValue("@NomeCliente", "%" + cliente.ToLower() + "%");
            }

            if (atendente != null)
            {
                sb.AppendLine(" AND lower(ATENDENTES) LIKE @NomeColaborador ");
                objCommand.Parameters.AddWithValue("@NomeColaborador", "%" + atendente.ToLower() + "%");
            }

            // Newest order key first.
            sb.AppendLine("ORDER BY CODIGO DESC");

            objCommand.CommandText = sb.ToString();

            try
            {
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
        /// Lists soft-deleted orders in a date range into the table the caller passes, each with
        /// STATUS 'EX' and NOTA NULL. Fill adds rows to dt, so a table that already holds rows
        /// keeps them and gains these.
        /// </summary>
        public DataTable PesquisarHistoricoPedidosExcluidos(DataTable dt, DateTime dataHoraInicial, DateTime dataHoraFinal, bool filtrarPorDataAbertura = true)
        {
            string campoWhere = "p.DATAABERTURA";

            if (!filtrarPorDataAbertura)
                campoWhere = "p.DATAFECHAMENTO";

            objCommand.Parameters.Clear();
            // TOTALPAGAR takes the stored VALORTOTAL of the order and computes items plus service
            // plus delivery minus discount only when VALORTOTAL is NULL.
            objCommand.CommandText = @"SELECT 
  CODIGO, NOMECOLABORADOR, 
  ATENDENTES, COLABORADOROUATENDENTES,
  TOTAL, TOTALSERVICO,
  VALORENTREGA, NUMERO,
  TOTALDESCONTO, DATAABERTURA,
  DATAFECHAMENTO, NOTA,
  SENHA, TOTALPAGAR,
  NOMECLIENTE, TELEFONE,
  TIPO, STATUS,
  ORIGEM, OBSERVACAO
FROM (
  SELECT
    p.CODIGO, COALESCE(p.NOMECOLABORADOR, 'Nao informado') AS NOMECOLABORADOR,
    p.ATENDENTES,
    CASE 
      WHEN (p.Numero = 0 AND d.CodigoPedido IS NOT NULL) THEN COALESCE(p.NOMECOLABORADOR, 'Nao informado')
      ELSE p.ATENDENTES
    END AS COLABORADOROUATENDENTES,
    p.TOTAL, p.TOTALSERVICO,
    p.VALORENTREGA, p.NUMERO,
    p.TOTALDESCONTO, p.DATAABERTURA,
    p.DATAFECHAMENTO, NULL AS NOTA,
    p.SENHA,
    coalesce(pedidoFull.VALORTOTAL, CAST((p.TOTAL + p.TotalServico + p.ValorEntrega - p.TotalDesconto) AS DECIMAL(16, 4))) TOTALPAGAR,
    CASE
     WHEN f.Nome IS NOT NULL THEN f.Nome 
      WHEN c.Nome IS NOT NULL THEN c.Nome 
      WHEN d.Nome IS NOT NULL THEN d.Nome 
      ELSE 'Nao informado'
    END AS NOMECLIENTE,
    CASE
     WHEN f.Nome IS NOT NULL THEN f.FonePrincipal 
      WHEN c.Nome IS NOT NULL THEN c.FonePrincipal 
      WHEN d.Nome IS NOT NULL THEN d.FonePrincipal 
      ELSE 'Nao informado'
    END AS TELEFONE,   
    CASE
     WHEN p.Numero = -2 THEN 'Caixa' 
      WHEN p.Numero = -1 THEN 'Balcao' 
      WHEN (p.Numero = 0 AND d.CodigoPedido IS NOT NULL) THEN 'Delivery' 
      ELSE 'Mesa/Comanda'
    END AS TIPO,   
    'EX' AS STATUS,   
    COALESCE(o.DESCRICAO, 'Nao informado') AS ORIGEM,   
    d.OBSERVACAO
  FROM VWTODOSPEDIDOS AS p
  INNER JOIN PEDIDOS pedidoFull ON p.CODIGO = pedidoFull.CODIGO
  LEFT JOIN Contatos AS c ON p.CodigoContatoCliente = c.Codigo
  LEFT JOIN Delivery AS d ON p.Codigo = d.CodigoPedido
  LEFT JOIN Contatos AS f ON p.CodigoContatoFiado = f.Codigo
  LEFT JOIN PedidoOrigem as o ON pedidoFull.CodigoPedidoOrigem = o.Codigo
WHERE 
  p.DATADELETE IS NOT NULL AND
  " + campoWhere + @" >= @DataHoraInicial and
  " + campoWhere + @" <= @DataHoraFinal
) AS tmp WHERE 1=1 ";
            objCommand.Parameters.AddWithValue("@DataHoraInicial", dataHoraInicial);
            objCommand.Parameters.AddWithValue("@DataHoraFinal", dataHoraFinal);

            objCommand.CommandText += "ORDER BY CODIGO DESC";

            try
            {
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
        /// History of one client contact from the vwPedidos database view, newest key first. It has
        /// the same label columns as the date-range search but no filters and no origin data.
        /// </summary>
        public DataTable PesquisarHistoricoPedidos(int codigoCliente)
        {
            var dt = new DataTable();

            objCommand.Parameters.Clear();
            objCommand.Parameters.AddWithValue("@CodigoCliente", codigoCliente);

            // Here TOTALPAGAR counts each NULL part as 0 through COALESCE, as in the date-range
            // search.
            objCommand.CommandText = @"SELECT 
  CODIGO, NOMECOLABORADOR, NOMECOLABORADOR,
  ATENDENTES, TOTAL, VALORTOTALITENS, TOTALSERVICO, VALORENTREGA, NUMERO,
  TOTALDESCONTO, DATAABERTURA, DATAFECHAMENTO, NOTA, TOTALPAGAR,
  NOMECLIENTE, TELEFONE, TIPO, STATUS
FROM (
  SELECT
    p.CODIGO, COALESCE(p.NOMECOLABORADOR, 'Nao informado') AS NOMECOLABORADOR,
    p.ATENDENTES,
    p.TOTAL,p.VALORTOTALITENS, p.TOTALSERVICO,
    p.VALORENTREGA, p.NUMERO,
    p.TOTALDESCONTO, p.DATAABERTURA,
    p.DATAFECHAMENTO, COALESCE(pc.NOTA, 0) AS NOTA,
   CAST((coalesce(ValorTotalItens, 0) + coalesce(TotalServico, 0) + coalesce(ValorEntrega, 0) - coalesce(TotalDesconto, 0)) AS DECIMAL(16, 4)) TOTALPAGAR,
    CASE
     WHEN f.Nome IS NOT NULL THEN f.Nome 
      WHEN c.Nome IS NOT NULL THEN c.Nome 
      WHEN d.Nome IS NOT NULL THEN d.Nome 
      ELSE 'Nao informado'
    END AS NOMECLIENTE,
    CASE
     WHEN f.Nome IS NOT NULL THEN f.FonePrincipal 
      WHEN c.Nome IS NOT NULL THEN c.FonePrincipal 
      WHEN d.Nome IS NOT NULL THEN d.FonePrincipal 
      ELSE 'Nao informado'
    END AS TELEFONE,   
    CASE
     WHEN p.Numero = -2 THEN 'Caixa' 
      WHEN p.Numero = -1 THEN 'Balcao' 
      WHEN (p.Numero = 0 AND d.CodigoPedido IS NOT NULL) THEN 'Delivery' 
      ELSE 'Mesa/Comanda'
    END AS TIPO,   
    CASE
            WHEN p.CodigoContatoFiado IS NOT NULL THEN 'FF' 
      WHEN p.DataFechamento IS NOT NULL THEN 'FP' 
      ELSE 'EA'
    END AS STATUS   
  FROM vwPedidos AS p
  LEFT JOIN Contatos AS c ON p.CodigoContatoCliente = c.Codigo
  LEFT JOIN Delivery AS d ON p.Codigo = d.CodigoPedido
  LEFT JOIN Contatos AS f ON p.CodigoContatoFiado = f.Codigo
  LEFT JOIN PedidoCardapio AS pc ON pc.CodigoPedido = p.Codigo
WHERE p.CodigoContatoCliente = @CodigoCliente) AS tmp ";

            objCommand.CommandText += "ORDER BY CODIGO DESC";

            try
            {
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
        /// Returns open orders for tag1, or for tag1 or tag2. Unless somenteNaoFinalizados is set,
        /// every returned order is retagged M-P afterwards.
        /// </summary>
        [Obsolete("Usar PedidoService.ProcessarPedidosMobilePorTag")]
        public DataTable ListarPedidosAbertosMobile(string tag1, string tag2, bool somenteNaoFinalizados)
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();

                // With somenteNaoFinalizados, only numbered orders (Numero > 0) are read, with the
                // collaborator name, oldest first. The other two branches read full rows for
                // balcão and numbered orders ordered by number, and a tag2 of "" means tag1 only.
                if (somenteNaoFinalizados)
                {
                    objCommand.CommandText = @"SELECT Pedidos.Codigo, Pedidos.Numero, Pedidos.DataAbertura, Pedidos.Senha, Pedidos.TAG, Contatos.Nome FROM Pedidos LEFT JOIN Contatos 
                                                    ON Pedidos.CodigoColaborador = Contatos.Codigo
                                                    WHERE DataDelete IS NULL AND TAG=@TAG1 AND DataFechamento IS NULL AND (Numero > 0) ORDER BY Pedidos.DataAbertura";
                    objCommand.Parameters.AddWithValue("@TAG1", tag1);
                }
                else if (tag2 == "")
                {
                    objCommand.CommandText = @"SELECT * FROM Pedidos 
                                            WHERE DataDelete IS NULL AND TAG=@TAG1 AND DataFechamento IS NULL AND (Numero = -1 OR Numero > 0) ORDER BY Numero";
                    objCommand.Parameters.AddWithValue("@TAG1", tag1);
                }
                else
                {
                    objCommand.CommandText = @"SELECT * FROM Pedidos 
                                            WHERE DataDelete IS NULL AND (TAG=@TAG1 OR TAG=@TAG2) AND DataFechamento IS NULL AND (Numero = -1 OR Numero > 0) ORDER BY Numero";
                    objCommand.Parameters.AddWithValue("@TAG1", tag1);
                    objCommand.Parameters.AddWithValue("@TAG2", tag2);
                }

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                // Each row triggers its own AlterarTag update through the shared command. This
                // runs only after the adapter has filled dt, so rewriting the command no longer
                // affects the result.
                if (!somenteNaoFinalizados)
                    for (int i = 0; i < dt.Rows.Count; i++)
                        AlterarTag(Convert.ToInt32(dt.Rows[i]["Codigo"]), "M-P");

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dt;
        }

        /// <summary>
        /// Lists every open, non-deleted order, whatever its tag or kind, with a readable kind
        /// label and its age in days. somenteMobileNaoValidado narrows the list to tag M-NV.
        /// </summary>
        public DataTable ListarTodosPedidosAbertos(bool somenteMobileNaoValidado)
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                // TIPO labels: -2 Caixa, -1 Balcao followed by the order name in parentheses, 0
                // Delivery, and otherwise Mesa/Comanda Nº plus the number. DIASEMABERTO is the
                // DATEDIFF in days from opening to now with ' dias' appended, such as '3 dias'.
                objCommand.CommandText = @"SELECT p.CODIGO, p.DATAABERTURA, c.NOME AS COLABORADOR,
   CASE
      WHEN p.Numero = -2 THEN 'Caixa'
      WHEN p.Numero = -1 THEN 'Balcao (' || p.NOME || ')'
      WHEN p.Numero = 0  THEN 'Delivery'
      ELSE 'Mesa/Comanda Nº ' || CAST(p.NUMERO as varchar(4))
   END AS TIPO,
   CAST(DATEDIFF(DAY, p.DATAABERTURA, CURRENT_TIMESTAMP) AS VARCHAR(6)) || ' dias' as DIASEMABERTO
   FROM PEDIDOS p LEFT JOIN CONTATOS c ON c.codigo = p.CODIGOCOLABORADOR
   WHERE p.DATAFECHAMENTO is null and p.DATADELETE is null";

                if (somenteMobileNaoValidado)
                {
                    objCommand.CommandText += " AND p.TAG = 'M-NV'";
                }


                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dt;
        }

        [Obsolete("Usar PedidoService.ProcessarPedidosMobilePorTag")]
        public void AlterarTag(int CodigoPedido, string tag)
        {
            // Sets the TAG column of one order directly. ListarPedidosAbertosMobile calls this
            // once per returned row.
            try
            {
                objCommand.CommandText = "UPDATE Pedidos SET TAG=@tag WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@tag", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = tag;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodigoPedido;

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
        /// Returns the payment keys of the given orders in key order, soft-deleted payments
        /// included.
        /// </summary>
        public List<int> ListarCodigoPagamentos(List<int> codigosPedidos)
        {
            var lista = new List<int>();

            // The {0} placeholder is filled after the loop, once the parameter names are known.
            objCommand.CommandText = "select Codigo from Pagamentos where CodigoPedido IN ({0}) order by Codigo ";
            objCommand.Parameters.Clear();

            // Builds one numbered parameter per order and a matching placeholder list: orders [5,
            // 9, 12] give "@id1,@id2,@id3", which string.Format then puts into the IN clause. The
            // last item gets no comma because the counter is compared with the list size.
            var criteriaBuilder = new StringBuilder();
            int cont = 1;
            foreach (var codigoPedido in codigosPedidos)
            {
                if (cont != codigosPedidos.Count)
                    criteriaBuilder.Append("@id" + cont + ",");
                else
                    criteriaBuilder.Append("@id" + cont);

                objCommand.Parameters.AddWithValue("@id" + cont, codigoPedido);
                cont++;
            }

            objCommand.CommandText = string.Format(objCommand.CommandText, criteriaBuilder.ToString());

            try
            {
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                while (objReader.Read())
                {
                    lista.Add(Convert.ToInt32(objReader["Codigo"]));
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

            return lista;
        }

        /// <summary>
        /// Stores s in CONTASOLICITADA. VeficaPedido refuses changes while that column is "S".
        /// </summary>
        public void SolicitarFechamentoConta(int CodPedido, string s)
        {
            try
            {
                objCommand.CommandText = "UPDATE Pedidos SET CONTASOLICITADA=@CONTASOLICITADA WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CONTASOLICITADA", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = s;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodPedido;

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
        /// Stores s in IMPRESSAOSOLICITADA for the given order, using the same update pattern as
        /// SolicitarFechamentoConta.
        /// </summary>
        public void SolicitarImpressaoConta(int CodPedido, string s)
        {
            try
            {
                objCommand.CommandText = "UPDATE Pedidos SET IMPRESSAOSOLICITADA=@IMPRESSAOSOLICITADA WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@IMPRESSAOSOLICITADA", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = s;
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodPedido;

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
        /// Returns true when the order's DATADELETE is set. For a key with no row, Read returns
        /// false and the column access throws; the caller receives that as an exception carrying
        /// its message.
        /// </summary>
        public bool PedidoExcluido(int CodPedido)
        {
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT DATADELETE FROM Pedidos WHERE Codigo=@Codigo";
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodPedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();
                objReader.Read();

                // A DATADELETE that Helper.ToDateTimeOrNull reads as null means the order is not
                // deleted.
                if (CALVONO.Common.Helper.ToDateTimeOrNull(objReader["DATADELETE"]) != null)
                    return true;
                else
                    return false;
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
        /// Returns an empty string when the order may be changed, otherwise the first refusal
        /// message that applies. It does not throw: errors become the returned text. The checks run
        /// in a fixed order: non-positive key, deleted, closed, bill requested (CONTASOLICITADA
        /// "S"), a numero given that differs from the stored number, then the delivery status.
        /// </summary>
        public string VeficaPedido(int CodPedido, int? numero = null, bool verificarStatusDelivery = true)
        {
            string mensagem = "";

            try
            {
                if (CodPedido > 0)
                {
                    objCommand.Parameters.Clear();
                    // The LEFT JOIN with COALESCE gives STATUS "" for orders without a Delivery
                    // row.
                    objCommand.CommandText = @"SELECT CONTASOLICITADA, DATAFECHAMENTO, DATADELETE, Pedidos.NUMERO, COALESCE(Delivery.STATUS, '') as STATUS FROM Pedidos 
                                                    LEFT JOIN Delivery ON Pedidos.Codigo = Delivery.CodigoPedido WHERE Pedidos.Codigo=@Codigo";
                    objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = CodPedido;
                    objConn.Open();

                    objReader = objCommand.ExecuteReader();

                    objReader.Read();

                    // CONTASOLICITADA goes through ToString, so a NULL compares as "" and never
                    // blocks.
                    var ContaSol = objReader["CONTASOLICITADA"].ToString();
                    var DataFechamento = ReaderToNullDateTime(objReader["DATAFECHAMENTO"]);
                    var DataDelete = ReaderToNullDateTime(objReader["DATADELETE"]);
                    var NumeroPedido = objReader["NUMERO"].ToInt32();
                    var Status = objReader["STATUS"].ToString();

                    if (DataDelete != null)
                    {
                        mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NãoEPossivelRealizarAlteracoesPedidoExcluido;
                    }
                    else if (DataFechamento != null)
                    {
                        mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NaoEPossivelRealizarAlteracoesPedidoJaFoiFinalizado;
                    }
                    else if (ContaSol == "S")
                    {
                        mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NaoEPossivelRealizarAlteracoesNestePedido;
                    }
                    else if (numero != null && numero != NumeroPedido)
                    {
                        // A caller passing numero expects the order to still have that number or
                        // kind: numero 5 against a stored 7 is refused, and a null numero skips
                        // this check.
                        mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NoaEPossivelRealizarAlteracoesNoTipo;
                    }
                    else if (NumeroPedido == 0 && verificarStatusDelivery)
                    {
                        // Delivery status S or F is refused only when verificarStatusDelivery is
                        // true. The extra line explaining how to change the status is appended
                        // only when one of these two set a message.
                        if (Status == "S")
                        {
                            mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NaoEPossivelAlterarPoisStatusAlteradoSaiuPara;
                        }
                        else if (Status == "F")
                        {
                            mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NaoEPossivelAlterarPedidoStatusFinalizadoEntregue;
                        }

                        if (!string.IsNullOrEmpty(mensagem))
                        {
                            mensagem += Environment.NewLine + global::Consumer.Resources.App.Forms.PedidosRes.AltereOPedidoParaAbertoEmPreparoOuPronto;
                        }
                    }
                }
                else
                {
                    // A key of 0 or below never reaches the database.
                    mensagem = global::Consumer.Resources.App.Forms.PedidosRes.NaoEPossivelRealizarAcaoComPedInexistente;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a missing row after Read returned false, becomes the
                // returned message, so callers must treat any non-empty string as a refusal.
                mensagem = ex.Message;
            }
            finally
            {
                // The state check is needed because the connection is opened only when CodPedido
                // is positive.
                if (objConn.State != ConnectionState.Closed)
                    objConn.Close();
            }
            return mensagem;
        }

        /// <summary>
        /// Returns every order row, deleted and closed ones included, with all table columns.
        /// </summary>
        public DataTable ListarTodos()
        {
            var dt = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT * FROM Pedidos";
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
        /// Loads one order like Pesquisar, but from an inline query instead of the vwTodosPedidos
        /// view, and with Convert for the numeric columns. Deleted orders are found too, since the
        /// inline query filters only on tag.
        /// </summary>
        public bool PesquisarNew(int codigo)
        {
            bool encontrou = false;

            try
            {
                // This local text hides the static vwPedidos field inside this method. Its Total
                // sums quantity times price without the per-item cast, and Atendentes lists the
                // distinct item collaborators, as in ListarPedidosAbertos.
                string vwPedidos = @"(SELECT 
		p.Codigo, p.CodigoColaborador, p.DataAbertura,
        p.DataFechamento, p.Numero, p.Nome,
        p.SubtotalPago, p.TotalServico, p.ValorTotalItens,
        p.TotalDesconto, p.CodigoContatoFiado, p.ValorEntrega,
        p.CodigoContatoCliente, p.Tag, p.TipoDocumentoDestinatario,
		p.NumeroDocumentoDestinatario, p.NotaEmitida, p.ContaSolicitada, p.DataDelete, p.Senha, p.QuantidadePessoas,
        ContatoCliente.Nome AS NomeContatoCliente, c1.Nome AS NomeColaborador,
        LIST(distinct coalesce(c2.Nome, coalesce(c1.Nome, 'Nao Informado')), ', ') as Atendentes,        
        COALESCE(SUM(i.Quantidade * i.ValorUnitario), 0) Total              
	FROM Pedidos p        
        LEFT JOIN ItensPedido i ON p.Codigo = i.CodigoPedido AND i.DATADELETE is null     
        LEFT JOIN Contatos c1 ON p.CodigoColaborador = c1.Codigo
        LEFT JOIN Contatos c2 ON i.CodigoColaborador = c2.Codigo        
        LEFT JOIN Contatos ContatoCliente ON p.CodigoContatoCliente = ContatoCliente.Codigo
	WHERE 
		p.TAG NOT IN('M-NV', 'M-C')		
    GROUP BY 
		Codigo, CodigoColaborador, DataAbertura, DataFechamento,
		Numero, Nome, SubtotalPago, TotalServico, ValorTotalItens, TotalDesconto,
		CodigoContatoFiado, ValorEntrega, CodigoContatoCliente, Tag,
		TipoDocumentoDestinatario, NumeroDocumentoDestinatario, NotaEmitida,
		ContaSolicitada, DataDelete, Senha, QuantidadePessoas, NomeColaborador, NomeContatoCliente)";

                objCommand.CommandText = "SELECT * FROM " + vwPedidos + " WHERE Codigo=@Codigo";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigo;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    _Codigo = Convert.ToInt32(objReader["Codigo"]);
                    codigoColaborador = ReaderToNullInt32(objReader["CodigoColaborador"]);
                    _DataAbertura = Convert.ToDateTime(objReader["DataAbertura"]);
                    _DataFechamento = ReaderToNullDateTime(objReader["DataFechamento"]);
                    _Numero = Convert.ToInt32(objReader["Numero"]);
                    _Nome = objReader["Nome"].ToString();
                    _SubtotalPago = Convert.ToDecimal(objReader["SubtotalPago"]);
                    _TotalServico = Convert.ToDecimal(objReader["TotalServico"]);
                    _ValorTotalItens = Convert.ToDecimal(objReader["ValorTotalItens"]);
                    _TotalDesconto = Convert.ToDecimal(objReader["TotalDesconto"]);
                    _ValorEntrega = Convert.ToDecimal(objReader["ValorEntrega"]);
                    _NomeColaborador = objReader["NomeColaborador"].ToString();
                    _Total = Convert.ToDecimal(objReader["Total"]);
                    codigoContatoCliente = ReaderToNullInt32(objReader["CodigoContatoCliente"]);
                    _NomeContatoCliente = objReader["NomeContatoCliente"].ToString();
                    _TipoDocumentoDestinatario = ReaderToNullInt16(objReader["TipoDocumentoDestinatario"]);
                    _NumeroDocumentoDestinatario = ReaderToNullString(objReader["NumeroDocumentoDestinatario"]);
                    _NotaEmitida = ReaderToNullInt16(objReader["NotaEmitida"]);
                    ContaSolicitada = objReader["ContaSolicitada"].ToString();
                    DataDelete = ReaderToNullDateTime(objReader["DataDelete"]);
                    Senha = ReaderToNullInt32(objReader["Senha"]);
                    QuantidadePessoas = Convert.ToInt32(objReader["QuantidadePessoas"]);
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
        /// True when the order has at least one payment row, deleted payments included.
        /// TemPagamentosAtivos is the variant that leaves deleted payments out.
        /// </summary>
        private bool VerificarExistenciaPagamento(int codigoPedido)
        {
            bool temPagamento = false;
            try
            {
                objCommand.CommandText = @"select 
	Codigo
from 
	Pagamentos
where 
	CodigoPedido = @Codigo ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoPedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                // Read returning true means at least one row exists, which is all this check
                // needs.
                temPagamento = objReader.Read();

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

            return temPagamento;
        }

        /// <summary>
        /// True when any account entry tied to the order has another entry pointing at it through
        /// CODIGOCONTAESTORNADA; the self-join pairs each entry with those entries.
        /// </summary>
        private bool VerificarBloqueioContaCorrente(int codigoPedido)
        {
            bool bloqueado = false;
            try
            {
                objCommand.CommandText = @"select 
	festorno.CODIGO
from 
	CONTACORRENTE fpedido
	inner join CONTACORRENTE festorno on festorno.CODIGOCONTAESTORNADA = fpedido.CODIGO
where 
	fpedido.CODIGOPEDIDO = @CodigoPedido ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoPedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                bloqueado = objReader.Read();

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

            return bloqueado;
        }

        /// <summary>
        /// True when at least one payment of the order belongs to a Caixa row whose DataFechamento
        /// is NULL. One such payment is enough, even if other payments sit in closed ones.
        /// </summary>
        private bool VerificarCaixaAbertoPedido(int pedido)
        {
            bool temCaixaAberto = false;
            try
            {
                objCommand.CommandText = @"select distinct
	c.Codigo
from 
	Pagamentos p
	inner join Caixa c on c.Codigo = p.CodigoCaixa
where 
	p.CodigoPedido = @Codigo and 
	c.DataFechamento is null ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = pedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                temCaixaAberto = objReader.Read();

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

            return temCaixaAberto;
        }

        /// <summary>
        /// Returns the stored Numero, or 0 when the key does not exist; ReabrirPedido then treats
        /// the order as delivery.
        /// </summary>
        private int SelecionarNumeroPedido(int pedido)
        {
            int numero = 0;
            try
            {
                objCommand.CommandText = @"select 
	 Numero
from 
	Pedidos
where 
	Codigo = @Codigo ";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = pedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    numero = Convert.ToInt32(objReader["Numero"]);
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

            return numero;
        }

        /// <summary>
        /// A positive number counts as free only when ListarNumerosOcupados has no row with it; 0
        /// and negative numbers are always free. That list holds only open orders, so the closed
        /// order being reopened does not block its own number.
        /// </summary>
        private bool VerificarMesaPedidoDisponivel(int numeroMesa)
        {
            bool temMesaDisponivel = false;

            var dt = ListarNumerosOcupados();

            if (numeroMesa > 0)
            {

                // DataTable.Select filters in memory with an expression such as Numero=5.
                var result = dt.Select("Numero=" + numeroMesa);

                if (result.Length > 0)
                {
                    return temMesaDisponivel;
                }
            }

            temMesaDisponivel = true;
            return temMesaDisponivel;
        }

        /// <summary>
        /// Records the reopening through clsLog, with the same user as login and admin. The reason
        /// text carries the current time as day/month/year hour:minute. The boolean it returns
        /// decides whether Reabrir goes on.
        /// </summary>
        private bool RegistrarLog(int pedido, int codUsuario)
        {
            var log = new clsLog(Conexao);

            log.CodigoPedido = pedido;
            log.CodigoUsuarioLogin = codUsuario;
            log.CodigoUsuarioAdmin = codUsuario;
            log.Motivo = $"Pedido reaberto em {DateTime.Now.ToString("dd/MM/yyyy HH:mm")}";
            return log.RegistrarLogPedido();
        }

        /// <summary>
        /// Writes the log first and only then clears DataFechamento, so a failed log stops the
        /// reopening without touching the order. Returns true when the update ran; on error,
        /// mensagem is set through ref instead of an exception being thrown.
        /// </summary>
        private bool Reabrir(int pedido, int codUsuario, ref string mensagem)
        {
            bool temMesaDisponivel = false;

            if (!RegistrarLog(pedido, codUsuario))
            {
                mensagem = "Não foi possível registrar o log da reabertura do pedido!";
                return temMesaDisponivel;
            }

            try
            {
                objConn.Open();
                objCommand.Parameters.Clear();

                // Only DataFechamento is cleared; payments, totals and Numero stay as they were.
                objCommand.CommandText = @"update Pedidos set
	DataFechamento = null ";
                objCommand.CommandText += "where Codigo = @Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = pedido;
                objCommand.ExecuteNonQuery();

                temMesaDisponivel = true;
            }
            catch (Exception ex)
            {
                mensagem = "Houve um erro ao reabrir o pedido: " + ex.Message;
            }
            finally
            {
                objConn.Close();
            }

            return temMesaDisponivel;
        }

        /// <summary>
        /// Reopens a closed order after a chain of checks, each a separate query with its own open
        /// and close of the connection, and returns false with an explanation at the first check
        /// that fails. The order is: payments that exist with none in an open caixa, reversed
        /// account entries, caixa orders (-2) refused, positive numbers needing a free mesa, and
        /// then the log and the update.
        /// </summary>
        public bool ReabrirPedido(int pedido, int codUsuario, out string mensagem)
        {
            bool temMesaDisponivel = false;
            mensagem = null;
            string tipoPedido = "";

            // An order without payments skips the caixa test. An order with payments needs at
            // least one of them in an open caixa.
            if (VerificarExistenciaPagamento(pedido) && !VerificarCaixaAbertoPedido(pedido))
            {
                mensagem = "O caixa no qual foi registrado esse pedido já foi fechado! Não é possível reabrir o pedido!";
                return temMesaDisponivel;
            }

            // This check runs whether or not the order has payments.
            if (VerificarBloqueioContaCorrente(pedido))
            {
                mensagem = $"Existem lançamentos na conta corrente que foram estornados! Não é possível reabrir o pedido!";
                return temMesaDisponivel;
            }

            var numeroPedido = SelecionarNumeroPedido(pedido);

            if (numeroPedido == -2)
            {
                tipoPedido = "Caixa";
                mensagem = "Não é possível reabrir um pedido do caixa!";
                return temMesaDisponivel;
            }
            else if (numeroPedido == -1)
            {
                // Balcão orders (-1) get the same menu label as numbered ones but need no
                // free-number check.
                tipoPedido = "Mesas / Comandas";
            }
            else if (numeroPedido == 0)
            {
                tipoPedido = "Pedidos Delivery";
            }
            else
            {
                tipoPedido = "Mesas / Comandas";
                if (!VerificarMesaPedidoDisponivel(numeroPedido))
                {
                    mensagem = "A mesa está ocupada! Para reabrir o pedido é necessário que a mesa esteja disponível!";
                    return temMesaDisponivel;
                }
            }

            // Reabrir fills mensagem itself on failure, so this branch returns without overwriting
            // it.
            if (!Reabrir(pedido, codUsuario, ref mensagem))
            {
                return temMesaDisponivel;
            }

            // tipoPedido is used only in this success text, where it names the menu in which the
            // order now appears.
            mensagem = $"Pedido reaberto com sucesso! \n Por favor localize o pedido em 'PRINCIPAL > {tipoPedido}' para realizar as alterações no pedido.";

            temMesaDisponivel = true;
            return temMesaDisponivel;
        }

        /// <summary>
        /// Counts the distinct non-deleted payments of the order; any count above 0 gives true.
        /// </summary>
        public bool TemPagamentosAtivos(int codigoPedido)
        {
            int qtd = 0;

            try
            {
                objCommand.CommandText = "SELECT COUNT(DISTINCT Codigo) AS Qtd FROM Pagamentos WHERE CodigoPedido = @Codigo AND DataDelete IS NULL;";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoPedido;
                objConn.Open();

                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    qtd = Convert.ToInt32(objReader["Qtd"]);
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

            if (qtd > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Derived-table text pasted in by the date-range PesquisarHistoricoPedidos. It keeps
        /// non-deleted orders outside tags M-NV and M-C and removes item rows whose
        /// CodigoItemPedidoTipo is 8 before summing. Atendentes is set to the collaborator's name,
        /// and Total sums quantity times price with each product cast to DECIMAL(14,2).
        /// </summary>
        private static string vwPedidos = @"
                                SELECT 
		                            p.Codigo, p.CodigoColaborador, p.DataAbertura,
                                    p.DataFechamento, p.Numero, p.Nome, p.Senha,
                                    p.SubtotalPago, p.TotalServico, p.ValorTotalItens,
                                    p.TotalDesconto, p.CodigoContatoFiado, p.ValorEntrega,
                                    p.ValorTroco,
                                    p.CodigoContatoCliente, p.Tag, p.TipoDocumentoDestinatario,
		                            p.NumeroDocumentoDestinatario, p.NotaEmitida, p.ContaSolicitada, p.QuantidadePessoas, 
                                    ContatoCliente.Nome AS NomeContatoCliente, c1.Nome AS NomeColaborador, c1.Nome AS Atendentes,  
                                    COALESCE(SUM(CAST(i.Quantidade * i.ValorUnitario AS DECIMAL(14, 2))), 0) Total              
	                            FROM Pedidos p        
                                    LEFT JOIN ItensPedido i ON p.Codigo = i.CodigoPedido AND i.DATADELETE IS NULL       
                                    LEFT JOIN Contatos c1 ON p.CodigoColaborador = c1.Codigo      
                                    LEFT JOIN Contatos ContatoCliente ON p.CodigoContatoCliente = ContatoCliente.Codigo
	                            WHERE 
		                            p.TAG NOT IN('M-NV', 'M-C')
		                            AND p.DATADELETE IS NULL
                                    AND (i.CodigoItemPedidoTipo IS NULL OR i.CodigoItemPedidoTipo not in (8))
                                GROUP BY 
		                            Codigo, CodigoColaborador, DataAbertura, DataFechamento,
		                            Numero, Nome, Senha, SubtotalPago, TotalServico, ValorTotalItens, TotalDesconto,
		                            CodigoContatoFiado, ValorEntrega, ValorTroco, CodigoContatoCliente, Tag,
		                            TipoDocumentoDestinatario, NumeroDocumentoDestinatario, NotaEmitida,
		                            ContaSolicitada, QuantidadePessoas, NomeContatoCliente, NomeColaborador, Atendentes";


    }
}
