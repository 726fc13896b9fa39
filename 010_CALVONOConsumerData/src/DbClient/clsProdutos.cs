/*
 * Reads and updates rows of the Firebird Produtos table through one object that is both the record
 * and its data access. A lookup fills the public properties from the first matching row and
 * returns whether one was found, while the other methods run single statements against Produtos or
 * the vwProdutos view. Every method works through the command, connection, reader and adapter
 * fields inherited from clsConexao, so calls on one instance must not overlap, and each method
 * clears the command's parameters before adding its own. Failures are rethrown as a plain
 * Exception carrying the original message, and AlterarEstoque records each stock change through
 * clsEstoque.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// Each property mirrors one Produtos column and holds the row last loaded by Pesquisar or
    /// PesquisarPorCodigoPersonalizado. The Display names are labels only, and no query in this
    /// class checks the StringLength limits set below.
    /// </summary>
    [Serializable]
    public class clsProdutos : clsConexao
    {
        /// <summary>
        /// The base clsConexao receives conexao, and AlterarEstoque later passes this object's
        /// Conexao value to a new clsEstoque.
        /// </summary>
        public clsProdutos(string conexao) : base(conexao) { }
        [Display(Name = "Código")]
        public int Codigo { get; set; }
        [Display(Name = "Identificação Categoria")]
        public int CodigoEtiqueta { get; set; }
        [Display(Name = "Nome")]
        public string Nome { get; set; }
        [Display(Name = "Preço de Venda")]
        public decimal PrecoVenda { get; set; }
        [Display(Name = "Estoque Mínimo")]
        public int EstoqueMinimo { get; set; }
        [Display(Name = "Estoque Atual")]
        public int EstoqueAtual { get; set; }
        /// <summary>
        /// Flag text: AlterarEstoque treats only "S" as controlled stock, and only rows with "S"
        /// get EstoqueAtual changed by its UPDATE.
        /// </summary>
        [Display(Name = "Estoque Controlado")]
        public string EstoqueControlado { get; set; }
        /// <summary>
        /// Both lookups skip rows where this is "S", while ListarPorQuilo requires exactly "N", so
        /// a value other than "S" or "N" is found by the lookups but left out of that list.
        /// </summary>
        [Display(Name = "Descontinuado")]
        public string Descontinuado { get; set; }
        [Display(Name = "Preço de Custo")]
        public decimal PrecoCusto { get; set; }
        /// <summary>
        /// ListarPorQuilo lists only products whose value here is "S".
        /// </summary>
        [Display(Name = "Item por Jg")]
        public string ItemPorKg { get; set; }
        [Display(Name = "Código Personalizado")]
        public string CodigoPersonalizado { get; set; }
        [Display(Name = "Item Cozinha")]
        public string ItemCozinha { get; set; }
        [Display(Name = "Isento Taxa de Serviço")]
        public string IsentoTaxaServico { get; set; }
        /// <summary>
        /// Null when the product is tied to no kitchen, and RemoverAtribuicaoCozinha sets it back
        /// to NULL for every product of a removed kitchen.
        /// </summary>
        [Display(Name = "Identificação da Cozinha")]
        public int? CodigoCozinha { get; set; }
        [Display(Name = "Utiliza NFCe")]
        public short UtilizaNFCe { get; set; }
        [Display(Name = "CFOP")]
        public short? Cfop { get; set; }
        [Display(Name = "Situação Tributária")]
        public string SituacaoTributaria { get; set; }
        [Display(Name = "Origem Mercadoria")]
        public short? OrigemMercadoria { get; set; }
        [Display(Name = "Modalidade BCICMS")]
        public short? ModalidadeBCIcms { get; set; }
        [Display(Name = "NCM")]
        public string Ncm { get; set; }
        [Display(Name = "Alíquota Transparência")]
        public decimal? AliquotaTransparencia { get; set; }
        [Display(Name = "Alíquota ICMS")]
        public decimal? AliquotaIcms { get; set; }
        [Display(Name = "Percentual Redução BCICMS")]
        public decimal? PercentualReducaoBCIcms { get; set; }
        [Display(Name = "Usa Config ICMS")]
        public short UsaConfigIcms { get; set; }
        /// <summary>
        /// PesquisarConfigIcms searches the Produtos rows by this value.
        /// </summary>
        [Display(Name = "Config ICMS")]
        public short? ConfigIcms { get; set; }
        [Display(Name = "CEST")]
        public string Cest { get; set; }
        [Display(Name = "Descrição")]
        [StringLength(500)]
        public string Descricao { get; set; }
        [Display(Name = "Disponível no Comanda Mobile")]
        [StringLength(1)]
        public string ComandaMobile { get; set; }
        [Display(Name = "Disponível no Cardápio QR-Code")]
        [StringLength(1)]
        public string CardapioDigital { get; set; }
        [Display(Name = "Modo de Preparo")]
        public string ModoPreparo { get; set; }
        [Display(Name = "Situação Tributária PIS")]
        public string SituacaoTributariaPis { get; set; }
        [Display(Name = "Situação Tributária COFINS")]
        public string SituacaoTributariaCofins { get; set; }
        [Display(Name = "Ex-TIPI")]
        public string ExTipi { get; set; }

        /// <summary>
        /// Loads the product with this Codigo into the properties and returns true. When no row
        /// matches, or the only match has Descontinuado "S", it returns false and leaves every
        /// property as it was. Columns read through Convert.ToInt32, ToInt16 or ToDecimal must not
        /// be NULL, because Convert throws InvalidCastException on DBNull and the caller then gets
        /// that error rewrapped.
        /// </summary>
        public bool Pesquisar(int codigo)
        {
            var retorno = false;

            try
            {
                // Columns are later read by name, so their order in the table does not matter, but
                // every name read below must exist in Produtos.
                objCommand.CommandText = "SELECT * FROM Produtos WHERE Codigo=@Codigo AND Descontinuado<>'S'";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();

                objReader = objCommand.ExecuteReader();
                // Only the first row is read, so any further match is ignored.
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoEtiqueta = Convert.ToInt32(objReader["CodigoEtiqueta"]);
                    Nome = objReader["Nome"].ToString();
                    PrecoVenda = Convert.ToDecimal(objReader["PrecoVenda"]);
                    EstoqueMinimo = Convert.ToInt32(objReader["EstoqueMinimo"]);
                    EstoqueAtual = Convert.ToInt32(objReader["EstoqueAtual"]);
                    EstoqueControlado = objReader["EstoqueControlado"].ToString();
                    Descontinuado = objReader["Descontinuado"].ToString();
                    PrecoCusto = Convert.ToDecimal(objReader["PrecoCusto"]);
                    ItemPorKg = objReader["ItemPorKg"].ToString();
                    CodigoPersonalizado = objReader["CodigoPersonalizado"].ToString();
                    ItemCozinha = objReader["ItemCozinha"].ToString();
                    IsentoTaxaServico = objReader["IsentoTaxaServico"].ToString();
                    // Nullable columns go through the ReaderToNull* helpers of the base class,
                    // while the flag columns use ToString, which turns a database NULL into an
                    // empty string.
                    CodigoCozinha = ReaderToNullInt32(objReader["CodigoCozinha"]);
                    Cfop = ReaderToNullInt16(objReader["Cfop"]);
                    SituacaoTributaria = ReaderToNullString(objReader["SituacaoTributaria"]);
                    OrigemMercadoria = ReaderToNullInt16(objReader["OrigemMercadoria"]);
                    ModalidadeBCIcms = ReaderToNullInt16(objReader["ModalidadeBCIcms"]);
                    Ncm = ReaderToNullString(objReader["Ncm"]);
                    AliquotaTransparencia = ReaderToNullDecimal(objReader["AliquotaTransparencia"]);
                    AliquotaIcms = ReaderToNullDecimal(objReader["AliquotaIcms"]);
                    PercentualReducaoBCIcms = ReaderToNullDecimal(objReader["PercentualReducaoBCIcms"]);
                    // UtilizaNFCe and UsaConfigIcms are non-nullable shorts, so these two columns
                    // must hold a value in every row loaded.
                    UtilizaNFCe = Convert.ToInt16(objReader["UtilizaNFCe"]);
                    UsaConfigIcms = Convert.ToInt16(objReader["UsaConfigIcms"]);
                    // ConfigIcms is read through the ToInt16OrNull extension rather than
                    // ReaderToNullInt16.
                    ConfigIcms = objReader["ConfigIcms"].ToInt16OrNull();
                    Cest = ReaderToNullString(objReader["Cest"]);
                    Descricao = ReaderToNullString(objReader["Descricao"]);
                    ComandaMobile = objReader["ComandaMobile"].ToString();
                    CardapioDigital = objReader["CardapioDigital"].ToString();
                    ModoPreparo = ReaderToNullString(objReader["ModoPreparo"]);
                    SituacaoTributariaPis = ReaderToNullString(objReader["SituacaoTributariaPis"]);
                    SituacaoTributariaCofins = ReaderToNullString(objReader["SituacaoTributariaCofins"]);
                    ExTipi = ReaderToNullString(objReader["ExTipi"]);
                    retorno = true;
                }
                // This line runs only when nothing failed, but the finally block still closes the
                // connection after an error.
                objReader.Close();
            }
            catch (Exception e)
            {
                // The new Exception keeps the message and puts the original in InnerException, so
                // callers see the first error's text under a generic type.
                throw new Exception(e.Message, e);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Performs the same load as Pesquisar, matched on the custom code instead of Codigo.
        /// Because of the CodigoPersonalizado&lt;&gt;'0' condition, a product whose custom code is
        /// '0' is never found, even when '0' is passed.
        /// </summary>
        public bool PesquisarPorCodigoPersonalizado(string codigoPersonalizado)
        {
            var retorno = false;

            try
            {
                objCommand.CommandText = "SELECT * FROM Produtos WHERE CodigoPersonalizado<>'0' AND CodigoPersonalizado=@CodigoPersonalizado AND Descontinuado<>'S'";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPersonalizado", FbDbType.VarChar, 15).Value = codigoPersonalizado;
                objConn.Open();

                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    CodigoEtiqueta = Convert.ToInt32(objReader["CodigoEtiqueta"]);
                    Nome = objReader["Nome"].ToString();
                    PrecoVenda = Convert.ToDecimal(objReader["PrecoVenda"]);
                    EstoqueMinimo = Convert.ToInt32(objReader["EstoqueMinimo"]);
                    EstoqueAtual = Convert.ToInt32(objReader["EstoqueAtual"]);
                    EstoqueControlado = objReader["EstoqueControlado"].ToString();
                    Descontinuado = objReader["Descontinuado"].ToString();
                    PrecoCusto = Convert.ToDecimal(objReader["PrecoCusto"]);
                    ItemPorKg = objReader["ItemPorKg"].ToString();
                    CodigoPersonalizado = objReader["CodigoPersonalizado"].ToString();
                    ItemCozinha = objReader["ItemCozinha"].ToString();
                    IsentoTaxaServico = objReader["IsentoTaxaServico"].ToString();
                    CodigoCozinha = ReaderToNullInt32(objReader["CodigoCozinha"]);
                    Cfop = ReaderToNullInt16(objReader["Cfop"]);
                    // Unlike in Pesquisar, SituacaoTributaria, Ncm, Cest and the PIS, COFINS and
                    // ExTipi columns are read with ToString here, so a NULL value arrives as an
                    // empty string.
                    SituacaoTributaria = objReader["SituacaoTributaria"].ToString();
                    OrigemMercadoria = ReaderToNullInt16(objReader["OrigemMercadoria"]);
                    ModalidadeBCIcms = ReaderToNullInt16(objReader["ModalidadeBCIcms"]);
                    Ncm = objReader["Ncm"].ToString();
                    AliquotaTransparencia = ReaderToNullDecimal(objReader["AliquotaTransparencia"]);
                    AliquotaIcms = ReaderToNullDecimal(objReader["AliquotaIcms"]);
                    PercentualReducaoBCIcms = ReaderToNullDecimal(objReader["PercentualReducaoBCIcms"]);
                    UtilizaNFCe = Convert.ToInt16(objReader["UtilizaNFCe"]);
                    UsaConfigIcms = Convert.ToInt16(objReader["UsaConfigIcms"]);
                    ConfigIcms = objReader["ConfigIcms"].ToInt16OrNull();
                    Cest = objReader["Cest"].ToString();
                    Descricao = ReaderToNullString(objReader["Descricao"]);
                    ComandaMobile = objReader["ComandaMobile"].ToString();
                    CardapioDigital = objReader["CardapioDigital"].ToString();
                    ModoPreparo = ReaderToNullString(objReader["ModoPreparo"]);
                    SituacaoTributariaPis = objReader["SituacaoTributariaPis"].ToString();
                    SituacaoTributariaCofins = objReader["SituacaoTributariaCofins"].ToString();
                    ExTipi = objReader["ExTipi"].ToString();
                    retorno = true;
                }
                objReader.Close();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Returns Codigo and Nome of each not-discontinued product sold by weight, ordered by
        /// Nome, as a DataTable read from the vwProdutos view. It neither opens nor closes objConn
        /// and leaves the connection to objAdapter.Fill. When nothing matches, the table has the
        /// two columns and no rows.
        /// </summary>
        public DataTable ListarPorQuilo()
        {
            var tabela = new DataTable();

            try
            {
                // Clearing first keeps parameters from an earlier call on this shared command out
                // of this query.
                objCommand.Parameters.Clear();
                objCommand.CommandText = "select " +
                                        "  Codigo, Nome " +
                                        "from vwProdutos " +
                                        "where " +
                                        "  ItemPorKg = @ItemPorKg and " +
                                        "  Descontinuado = @Descontinuado " +
                                        "order by " +
                                        "  Nome ";
                // Both flags are fixed: "S" for ItemPorKg and "N" for Descontinuado, so only rows
                // with exactly these values are returned.
                objCommand.Parameters.Add("@ItemPorKg", FbDbType.VarChar).Value = "S";
                objCommand.Parameters.Add("@Descontinuado", FbDbType.VarChar).Value = "N";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }

            return tabela;
        }

        /// <summary>
        /// Adds quantidade to the stored stock and then logs the movement. quantidade is signed, so
        /// a withdrawal must be passed as a negative number. For example, stock 5 with quantidade
        /// -7 gives 5 + (-7) = -2, and the method throws "Estoque insuficiente. Quantidade atual:
        /// 5" before anything is written, while quantidade -3 leaves 2.
        /// </summary>
        public void AlterarEstoque(int codigoProduto, int quantidade, MovimentoEstoque movimento, string observacao, string codigoBarras, int? codigoUsuario)
        {
            try
            {
                // observacao passes through Truncate(30) before it reaches the log row.
                observacao = observacao.Truncate(30);

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigoProduto;
                objCommand.CommandText = "SELECT EstoqueAtual, EstoqueControlado FROM Produtos WHERE Codigo=@Codigo";
                objConn.Open();

                // If no product has this code, no row is read and the stock is taken as 0. An
                // unknown code therefore behaves as controlled stock 0, and a positive quantidade
                // still passes the check.
                objReader = objCommand.ExecuteReader();
                var existe = objReader.Read();
                var qtdAtual = existe ? Convert.ToInt32(objReader["EstoqueAtual"]) : 0;
                var controlado = !existe || objReader["EstoqueControlado"].ToString() == "S";
                objReader.Close();
                var qtdFutura = qtdAtual + quantidade;

                // The check runs only for products with controlled stock, since the stored value of
                // the others is never updated.
                if (controlado && qtdFutura < 0)
                {
                    throw new Exception("Estoque insuficiente. Quantidade atual: " + qtdAtual);
                }

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Quantidade", FbDbType.Integer).Value = quantidade;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigoProduto;
                // Because of the EstoqueControlado='S' condition, this changes nothing for
                // uncontrolled products, yet the log row below is still inserted for them.
                objCommand.CommandText = "UPDATE Produtos SET EstoqueAtual=EstoqueAtual+@Quantidade WHERE Codigo=@Codigo AND EstoqueControlado='S'";
                objCommand.ExecuteNonQuery();

                // The read, the update and the log insert run without a transaction. A failure in
                // Inserir leaves the stock already changed. The update adds to the stored value, so
                // a concurrent change between the SELECT and the UPDATE is kept.
                var clsEstoque = new clsEstoque(this.Conexao);
                clsEstoque.CodigoProduto = codigoProduto;
                // DataCadastro takes the local clock time of the machine running this code.
                clsEstoque.DataCadastro = DateTime.Now;
                clsEstoque.Quantidade = quantidade;
                clsEstoque.CodigoBarras = codigoBarras;
                clsEstoque.Observacao = observacao;
                clsEstoque.CodigoUsuario = codigoUsuario;

                clsEstoque.Inserir();

            }
            catch (Exception ex)
            {
                // The insufficient-stock exception also passes through here, so callers receive
                // its message unchanged. Unlike the other methods, the rethrown Exception does not
                // carry the original as InnerException.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Closes the connection opened for the SELECT, also when the stock check or the
                // log insert throws.
                objConn.Close();
            }
        }

        /// <summary>
        /// Returns true when at least one product, discontinued or not, has ConfigIcms equal to
        /// codigo. "first 1" limits the result to a single row, since only its existence is tested.
        /// </summary>
        public bool PesquisarConfigIcms(int codigo) {
            var retorno = false;

            objCommand.CommandText = "select first 1 " +
                                    "Codigo " +
                                    "from Produtos " +
                                    "where " +
                                    "ConfigIcms = @ConfigIcms ";
            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@ConfigIcms", FbDbType.SmallInt).Value = codigo;

            try {
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read()) {
                    retorno = true;
                }
                objReader.Close();
            } catch (Exception ex) {
                throw new Exception(ex.Message, ex);
            } finally {
                if (objConn.State != ConnectionState.Closed) {
                    objConn.Close();
                }
            }
            return retorno;
        }

        /// <summary>
        /// Detaches every product from kitchen codigoCozinha by setting ItemCozinha to 'N' and
        /// CodigoCozinha to NULL. When no product uses that kitchen, no row changes and no error is
        /// raised.
        /// </summary>
        public void RemoverAtribuicaoCozinha(int codigoCozinha)
        {
            try
            {
                objCommand.CommandText = "UPDATE Produtos SET ItemCozinha='N', CodigoCozinha=NULL WHERE CodigoCozinha=@CodigoCozinha";
                objCommand.Parameters.Clear();
                // AddWithValue takes the parameter type from the int argument instead of naming an
                // FbDbType as the other methods do.
                objCommand.Parameters.AddWithValue("@CodigoCozinha", codigoCozinha);
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }
            finally
            {
                objConn.Close();
            }
        }

        public enum MovimentoEstoque
        {
            Entrar,
            Sair
        }
    }
}
