/*
 * Keeps an in-memory copy of the Config table's settings row and moves it to and from a Firebird
 * database, using the connection, command and reader fields inherited from clsConexao.
 * PesquisarNovo fills the properties from SELECT *, and the parameterless Alterar writes most of
 * them back with an UPDATE that has no WHERE clause, so it sets those columns on every row of
 * Config. Smaller methods update one column (a validated column name, Token, or the license email
 * date) or read only Versao. Each method clears the shared command's parameters, opens objConn
 * right before executing and closes it in finally, so calls on one instance must not overlap.
 * Saving with item grouping switched on also triggers marking on open orders.
 */
using Consumer.CommonObjects.Responses;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Text.RegularExpressions;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// Each instance holds one settings snapshot; the constructor only hands the connection string
    /// to clsConexao, which also keeps it as Conexao for the follow-up in Alterar.
    /// </summary>
    public class clsConfig : clsConexao
    {
        #region  Meus métodos

        public string NomeEstabelecimento { get; set; }
        public string MesaOuComanda { get; set; }
        public int NumeroFichas { get; set; }
        public string Endereco { get; set; }
        public string Telefone { get; set; }
        public int TaxaServico { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        /// <summary>
        /// Yes/no settings are held as strings; the code itself compares AgruparItens with "S" and
        /// "N", and several flags are bound as Char.
        /// </summary>
        public string AtivaBuscaPersonalizadaProduto { get; set; }
        public int ColunasImpressao { get; set; }
        /// <summary>
        /// Chave and Token are filled by PesquisarNovo but not written by the parameterless
        /// Alterar; Token is written only through AlterarToken.
        /// </summary>
        public string Chave { get; set; }
        public string Token { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string AgruparItens { get; set; }
        public string PastaBackup { get; set; }
        /// <summary>
        /// Filled from the column Versao, by both PesquisarNovo and RetornaVersaoDatabase; no
        /// method here writes it.
        /// </summary>
        public string VersaoDatabase { get; set; }
        public string PizzaValorMaior { get; set; }
        public string UsarMapasDelivery { get; set; }
        public string ImprimirCodProdCupomCozinha { get; set; }
        public string IgnoraPrimeiroDigitoIcBox { get; set; }
        public string RemoverPedidoVazioAutomatico { get; set; }
        public string RazaoSocial { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public int? CodigoUf { get; set; }
        public int? CodigoMunicipio { get; set; }
        public string FusoHorario { get; set; }
        /// <summary>
        /// Read from the database but not included in the parameterless Alterar, so changing it in
        /// memory is not saved by that method.
        /// </summary>
        public string CobrarComplementoParcial { get; set; }
        public string NomeProdutoPersonalizado { get; set; }
        public string AtivarProdutoPersonalizado { get; set; }
        public string MensagemCupom1 { get; set; }
        public string MensagemCupom2 { get; set; }
        public string AtribuirUsuarioNovoPedido { get; set; }
        public string RemoverComplementosCupom { get; set; }
        /// <summary>
        /// Token65 through InstanciaFirebird below are read-only here: PesquisarNovo loads them,
        /// and of them only DataEnvioEmailLicenca has a writer, AlterarDataEnvioEmailLicenca.
        /// </summary>
        public string Token65 { get; set; }
        public int? CodigoComputadorGestor { get; set; }
        public int? CodigoClienteGestor { get; set; }
        public DateTime? DataEnvioEmailLicenca { get; set; }
        public string ExibirDocumentoCupom { get; set; }
        public Double? Lat { get; set; }
        public Double? Lon { get; set; }
        public string InstanciaFirebird { get; set; }
        public string ReimpressaoMobile { get; set; }
        public string ImprimirContaAoMarcarFechamento { get; set; }
        public string ImprimirCupomCancelamento { get; set; }
        public string RemoverObservacoesCupom { get; set; }
        /// <summary>
        /// Maps to the shorter column name AtribuirUsuNovoPedEntregador in both the UPDATE and the
        /// SELECT.
        /// </summary>
        public string AtribuirUsuarioNovoPedidoEntregador { get; set; }

        #endregion Meus métodos

        public clsConfig(string conexao) : base(conexao) { }
        /// <summary>
        /// Saves the in-memory settings to Config; call PesquisarNovo first on the same instance,
        /// otherwise unset properties are written as their defaults, including null strings and
        /// zero integers.
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText = "UPDATE Config " +
                                        "SET NomeEstabelecimento=@NomeEstabelecimento, " +
                                        "MesaOuComanda=@MesaOuComanda, " +
                                        "NumeroFichas=@NumeroFichas, " +
                                        "Endereco=@Endereco, " +
                                        "Telefone=@Telefone, " +
                                        "Impressora=@Impressora, " +
                                        "TaxaServico=@TaxaServico, " +
                                        "Cidade=@Cidade, " +
                                        "UF=@Uf, " +
                                        "AtivaBuscaPersonalizadaProduto=@AtivaBuscaPersonalizadaProduto, " +
                                        "ColunasImpressao=@ColunasImpressao, " +
                                        "Cnpj=@Cnpj, " +
                                        "Ie=@Ie, " +
                                        "AgruparItens=@AgruparItens, " +
                                        "PastaBackup=@PastaBackup, " +
                                        "PizzaValorMaior=@PizzaValorMaior, " +
                                        "UsarMapasDelivery=@UsarMapasDelivery, " +
                                        "ImprimirCodProdCupomCozinha=@ImprimirCodProdCupomCozinha, " +
                                        "RemoverPedidoVazioAutomatico = @RemoverPedidoVazioAutomatico, " +
                                        "IgnoraPrimeiroDigitoIcBox = @IgnoraPrimeiroDigitoIcBox, " +
                                        "RazaoSocial = @RazaoSocial, " +
                                        "Numero = @Numero, " +
                                        "Complemento = @Complemento, " +
                                        "Bairro = @Bairro, " +
                                        "Cep = @Cep, " +
                                        "CodigoUf = @CodigoUf, " +
                                        "CodigoMunicipio = @CodigoMunicipio, " +
                                        "FusoHorario = @FusoHorario, " +
                                        "NomeProdutoPersonalizado = @NomeProdutoPersonalizado, " +
                                        "AtivarProdutoPersonalizado = @AtivarProdutoPersonalizado, " +
                                        "MensagemCupom1 = @MensagemCupom1, " +
                                        "MensagemCupom2 = @MensagemCupom2, " +
                                        "AtribuirUsuarioNovoPedido = @AtribuirUsuarioNovoPedido, " +
                                        "AtribuirUsuNovoPedEntregador = @AtribuirUsuNovoPedEntregador, " +
                                        "RemoverComplementosCupom = @RemoverComplementosCupom, " +
                                        "ExibirDocumentoCupom = @ExibirDocumentoCupom, " +
                                        "ImprimirContaAoMarcarFechamento = @ImprimirContaAoMarcarFechamento, " +
                                        "ImprimirCupomCancelamento = @ImprimirCupomCancelamento, " +
                                        "ReimpressaoMobile = @ReimpressaoMobile, " +
                                        "RemoverObservacoesCupom=@RemoverObservacoesCupom;";
                // The command object is shared by every method, so parameters left over from an
                // earlier call must be removed before this statement's set is added.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@NomeEstabelecimento", FbDbType.VarChar).Value = this.NomeEstabelecimento;
                objCommand.Parameters.Add("@MesaOuComanda", FbDbType.VarChar).Value = this.MesaOuComanda;
                objCommand.Parameters.Add("@NumeroFichas", FbDbType.Integer).Value = this.NumeroFichas;
                objCommand.Parameters.Add("@Endereco", FbDbType.VarChar).Value = this.Endereco;
                objCommand.Parameters.Add("@Telefone", FbDbType.VarChar).Value = this.Telefone;
                // Impressora has no property; every save writes an empty string to that column.
                objCommand.Parameters.Add("@Impressora", FbDbType.VarChar).Value = "";
                objCommand.Parameters.Add("@TaxaServico", FbDbType.Integer).Value = this.TaxaServico;
                objCommand.Parameters.Add("@Cidade", FbDbType.VarChar).Value = this.Cidade;
                // UF is passed through Helper.Truncate with length 2 before binding.
                objCommand.Parameters.Add("@Uf", FbDbType.VarChar).Value = Helper.Truncate(this.Uf, 2);
                objCommand.Parameters.Add("@AtivaBuscaPersonalizadaProduto", FbDbType.VarChar).Value = this.AtivaBuscaPersonalizadaProduto;
                objCommand.Parameters.Add("@ColunasImpressao", FbDbType.Integer).Value = this.ColunasImpressao;
                objCommand.Parameters.Add("@Cnpj", FbDbType.VarChar).Value = this.Cnpj;
                objCommand.Parameters.Add("@Ie", FbDbType.VarChar).Value = this.Ie;
                objCommand.Parameters.Add("@AgruparItens", FbDbType.VarChar).Value = this.AgruparItens;
                objCommand.Parameters.Add("@PastaBackup", FbDbType.VarChar).Value = this.PastaBackup;
                objCommand.Parameters.Add("@PizzaValorMaior", FbDbType.VarChar).Value = this.PizzaValorMaior;
                objCommand.Parameters.Add("@UsarMapasDelivery", FbDbType.VarChar).Value = this.UsarMapasDelivery;
                objCommand.Parameters.Add("@ImprimirCodProdCupomCozinha", FbDbType.VarChar).Value = this.ImprimirCodProdCupomCozinha;
                objCommand.Parameters.Add("@RemoverPedidoVazioAutomatico", FbDbType.Char).Value = this.RemoverPedidoVazioAutomatico;
                objCommand.Parameters.Add("@IgnoraPrimeiroDigitoIcBox", FbDbType.Char).Value = this.IgnoraPrimeiroDigitoIcBox;
                // These four bindings declare explicit sizes (60, 10, 50, 50), unlike the other
                // VarChar parameters.
                objCommand.Parameters.Add("@RazaoSocial", FbDbType.VarChar, 60).Value = this.RazaoSocial;
                objCommand.Parameters.Add("@Numero", FbDbType.VarChar, 10).Value = this.Numero;
                objCommand.Parameters.Add("@Complemento", FbDbType.VarChar, 50).Value = this.Complemento;
                objCommand.Parameters.Add("@Bairro", FbDbType.VarChar, 50).Value = this.Bairro;
                // Cep and RemoverObservacoesCupom use AddWithValue, so their parameter type is
                // inferred from the string value instead of being declared.
                objCommand.Parameters.AddWithValue("@Cep", this.Cep);
                // CodigoUf and CodigoMunicipio are nullable; when empty, the parameter is given a
                // null value.
                objCommand.Parameters.Add("@CodigoUf", FbDbType.Integer).Value = this.CodigoUf;
                objCommand.Parameters.Add("@CodigoMunicipio", FbDbType.Integer).Value = this.CodigoMunicipio;
                objCommand.Parameters.Add("@FusoHorario", FbDbType.Char, 6).Value = this.FusoHorario;
                objCommand.Parameters.Add("@NomeProdutoPersonalizado", FbDbType.VarChar).Value = this.NomeProdutoPersonalizado;
                objCommand.Parameters.Add("@AtivarProdutoPersonalizado", FbDbType.VarChar).Value = this.AtivarProdutoPersonalizado;
                objCommand.Parameters.Add("@MensagemCupom1", FbDbType.VarChar).Value = this.MensagemCupom1;  
                objCommand.Parameters.Add("@MensagemCupom2", FbDbType.VarChar).Value = this.MensagemCupom2;
                objCommand.Parameters.Add("@AtribuirUsuarioNovoPedido", FbDbType.VarChar).Value = this.AtribuirUsuarioNovoPedido;
                objCommand.Parameters.Add("@AtribuirUsuNovoPedEntregador", FbDbType.VarChar).Value = this.AtribuirUsuarioNovoPedidoEntregador;
                objCommand.Parameters.Add("@RemoverComplementosCupom", FbDbType.VarChar).Value = this.RemoverComplementosCupom;
                objCommand.Parameters.Add("@ExibirDocumentoCupom", FbDbType.Char).Value = this.ExibirDocumentoCupom;
                objCommand.Parameters.Add("@ImprimirContaAoMarcarFechamento", FbDbType.Char).Value = this.ImprimirContaAoMarcarFechamento;
                objCommand.Parameters.Add("@ImprimirCupomCancelamento", FbDbType.Char).Value = this.ImprimirCupomCancelamento;
                objCommand.Parameters.Add("@ReimpressaoMobile", FbDbType.Char).Value = this.ReimpressaoMobile;
                objCommand.Parameters.AddWithValue("@RemoverObservacoesCupom", this.RemoverObservacoesCupom);
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Wraps the failure in a plain Exception with the same message and keeps the
                // original as InnerException, so the driver's exception type is visible only
                // through the inner exception.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // The connection is closed before the follow-up; the follow-up uses a separate
                // clsItensPedido built from the same connection string.
                objConn.Close();
                try
                {
                    // This runs in finally, so it happens whether or not the UPDATE succeeded. It
                    // fires only when the new value switches grouping on relative to the cached
                    // parameter: AgruparItens "S" with clsParametros.AgruparItens "N" calls
                    // MarcarJuncaoParaPedidosAbertos, while "S"/"S" or "N"/"N" does nothing. The
                    // empty catch keeps a follow-up error from replacing the UPDATE's own
                    // exception or turning a successful save into a failure.
                    if (this.AgruparItens == "S" && Common.clsParametros.AgruparItens == "N")
                    {
                        clsItensPedido It = new clsItensPedido(Conexao);
                        It.MarcarJuncaoParaPedidosAbertos();
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Writes one column chosen at run time. Column names cannot be bound as parameters, so
        /// campo is concatenated into the SQL text and only the value is parameterized.
        /// </summary>
        public void Alterar(string campo, string valor)
        {
            try
            {
                // The pattern accepts only identifier-shaped names. For example, "TaxaServico"
                // passes and produces "update CONFIG set TaxaServico=@TaxaServico;", while
                // "Taxa;X" or a null campo, treated as "", throws ArgumentException before any SQL
                // is built.
                if (!Regex.IsMatch(campo ?? "", @"^[A-Za-z_][A-Za-z0-9_]*$"))
                    throw new ArgumentException("Campo inválido", "campo");
                string parametro = string.Format("@{0}", campo);
                objCommand.Parameters.Clear();
                objCommand.CommandText = "update CONFIG set " + campo + "=" + parametro + ";";
                // The value is always bound as a string, so the chosen column must accept a
                // conversion from text.
                objCommand.Parameters.AddWithValue(parametro, valor);
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Rethrows the same exception object, so callers see the ArgumentException or the
                // driver's exception type unchanged, though its stack trace restarts here.
                throw ex;
            }
            finally
            {
                objConn.Close();
            }
        }
        /// <summary>
        /// Updates only the Token column on every row and leaves this.Token unchanged, so the
        /// in-memory copy is stale until PesquisarNovo runs again.
        /// </summary>
        public void AlterarToken(string token)
        {
            try
            {
                objCommand.CommandText = "UPDATE Config SET Token=@Token";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Token", FbDbType.VarChar).Value = token;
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
        /// Same pattern as AlterarToken. The date's type comes from AddWithValue on a DateTime, and
        /// this.DataEnvioEmailLicenca is not updated.
        /// </summary>
        public void AlterarDataEnvioEmailLicenca(DateTime data)
        {
            try
            {
                objCommand.CommandText = "UPDATE Config SET DataEnvioEmailLicenca=@DataEnvioEmailLicenca";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@DataEnvioEmailLicenca", data);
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
        /// Loads the first row of Config into the properties and reports the outcome as an
        /// IExecutionResponse instead of throwing. Any extra rows are ignored.
        /// </summary>
        public IExecutionResponse PesquisarNovo()
        {
            IExecutionResponse retorno = null;

            try
            {
                objCommand.CommandText = "SELECT * FROM Config";
                objCommand.Parameters.Clear();
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // With no row, retorno stays null and is turned into a failure response after
                // finally.
                if (objReader.Read())
                {
                    this.NomeEstabelecimento = objReader["NomeEstabelecimento"].ToString();
                    this.MesaOuComanda = objReader["MesaOuComanda"].ToString();
                    // Convert.ToInt32 throws on a database null, so a null NumeroFichas,
                    // TaxaServico or ColunasImpressao ends in the catch. Properties assigned
                    // before that column keep their new values, and later ones keep their old
                    // values.
                    this.NumeroFichas = Convert.ToInt32(objReader["NumeroFichas"]);
                    this.Endereco = objReader["Endereco"].ToString();
                    this.Telefone = objReader["Telefone"].ToString();
                    this.TaxaServico = Convert.ToInt32(objReader["TaxaServico"]);
                    this.Cidade = objReader["Cidade"].ToString();
                    this.Uf = objReader["UF"].ToString();
                    this.AtivaBuscaPersonalizadaProduto = objReader["AtivaBuscaPersonalizadaProduto"].ToString();
                    this.ColunasImpressao = Convert.ToInt32(objReader["ColunasImpressao"]);
                    this.Chave = objReader["Chave"].ToString();
                    this.Token = objReader["Token"].ToString();
                    this.Cnpj = objReader["Cnpj"].ToString();
                    this.Ie = objReader["Ie"].ToString();
                    this.AgruparItens = objReader["AgruparItens"].ToString();
                    this.PastaBackup = objReader["PastaBackup"].ToString();
                    this.VersaoDatabase = objReader["Versao"].ToString();
                    this.PizzaValorMaior = objReader["PizzaValorMaior"].ToString();
                    this.UsarMapasDelivery = objReader["UsarMapasDelivery"].ToString();
                    this.ImprimirCodProdCupomCozinha = objReader["ImprimirCodProdCupomCozinha"].ToString();
                    this.IgnoraPrimeiroDigitoIcBox = objReader["IgnoraPrimeiroDigitoIcBox"].ToString();
                    this.RemoverPedidoVazioAutomatico = objReader["RemoverPedidoVazioAutomatico"].ToString();
                    this.RazaoSocial = objReader["RazaoSocial"].ToString();
                    this.Numero = objReader["Numero"].ToString();
                    this.Complemento = objReader["Complemento"].ToString();
                    this.Bairro = objReader["Bairro"].ToString();
                    // Only Cep is trimmed on read.
                    this.Cep = objReader["Cep"].ToString().Trim();
                    // Nullable columns go through ReaderToNullInt32 and ReaderToNullString from
                    // the base class, or through the OrNull extensions further down, instead of
                    // ToString, which would give an empty string for a database null.
                    this.CodigoUf = ReaderToNullInt32(objReader["CodigoUf"]);
                    this.CodigoMunicipio = ReaderToNullInt32(objReader["CodigoMunicipio"]);
                    this.FusoHorario = ReaderToNullString(objReader["FusoHorario"]);
                    this.CobrarComplementoParcial = objReader["CobrarComplementoParcial"].ToString();
                    this.NomeProdutoPersonalizado = objReader["NomeProdutoPersonalizado"].ToString();
                    this.AtivarProdutoPersonalizado = objReader["AtivarProdutoPersonalizado"].ToString();
                    this.MensagemCupom1 = objReader["MensagemCupom1"].ToString();
                    this.MensagemCupom2 = objReader["MensagemCupom2"].ToString();
                    this.AtribuirUsuarioNovoPedido = objReader["AtribuirUsuarioNovoPedido"].ToString();
                    this.AtribuirUsuarioNovoPedidoEntregador = objReader["AtribuirUsuNovoPedEntregador"].ToString();
                    this.RemoverComplementosCupom = objReader["RemoverComplementosCupom"].ToString();
                    this.ExibirDocumentoCupom = objReader["ExibirDocumentoCupom"].ToString();
                    this.ImprimirContaAoMarcarFechamento = objReader["ImprimirContaAoMarcarFechamento"].ToString();
                    this.Token65 = objReader["Token65"].ToString();
                    this.CodigoClienteGestor = objReader["CodigoClienteGestor"].ToInt32OrNull();
                    this.CodigoComputadorGestor = objReader["CodigoComputadorGestor"].ToInt32OrNull();
                    this.DataEnvioEmailLicenca = objReader["DataEnvioEmailLicenca"].ToDateTimeOrNull();
                    this.Lat = objReader["Lat"].ToDoubleOrNull();
                    this.Lon = objReader["Lon"].ToDoubleOrNull();
                    this.InstanciaFirebird = objReader["InstanciaFirebird"].ToString();
                    this.ImprimirCupomCancelamento = objReader["ImprimirCupomCancelamento"].ToString();
                    this.ReimpressaoMobile = objReader["ReimpressaoMobile"].ToString();
                    this.RemoverObservacoesCupom = objReader["RemoverObservacoesCupom"].ToString();
                    retorno = new ExecutionResponse(true, "Leitura realizada com sucesso");
                }
                // The reader is closed only on the success path; after an exception, only the
                // connection is closed in finally.
                objReader.Close();
            }
            catch (Exception ex)
            {
                // The failure message comes from the innermost exception, so a wrapped driver
                // error reports its root message.
                retorno = new ExecutionResponse(false, ex.GetInnerMostExceptionMessage());
                // The rethrow is caught at once by the empty catch, so this block only runs
                // RetornaExcecaoDetalhada, and no exception leaves PesquisarNovo from here.
                try
                {
                    ex.RetornaExcecaoDetalhada();
                    throw ex;
                }
                catch { }
            }
            finally
            {
                objConn.Close();
            }

            // Covers the empty-table case. Both this and the catch path give Success false, but
            // with different messages.
            if (retorno == null)
                retorno = new ExecutionResponse(false, "Não foi possível realizar a leitura");

            return retorno;
        }
        /// <summary>
        /// Boolean form of PesquisarNovo for callers that only need to know whether the properties
        /// were loaded; the response message is discarded.
        /// </summary>
        public bool Pesquisar()
        {
            return PesquisarNovo().Success;
        }
        /// <summary>
        /// Reads only the Versao column. Unlike PesquisarNovo, it has no catch, so database errors
        /// reach the caller after finally closes the connection.
        /// </summary>
        public string RetornaVersaoDatabase()
        {
            try
            {
                objCommand.CommandText = "SELECT Versao FROM Config";
                objCommand.Parameters.Clear();
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    this.VersaoDatabase = objReader["Versao"].ToString();
                }
                objReader.Close();
            }
            finally
            {
                objConn.Close();
            }
            // With no row in Config, this returns whatever VersaoDatabase already held: null on a
            // fresh instance, or the value from an earlier read.
            return this.VersaoDatabase;
        }
    }
}
