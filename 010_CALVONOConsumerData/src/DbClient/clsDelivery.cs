/*
 * Stores the delivery details of one order in the Delivery table: customer name, phones, address,
 * freight, status and notes. Each row is keyed by the order code the caller sets in CodigoPedido.
 * Inserir works as an upsert: it asks Existe whether the row is present, then either inserts it or
 * hands off to Alterar, and each of these opens and closes the inherited connection in turn.
 * Pesquisar loads a row into the properties and adds the contact's delivery-fee code and birth
 * date from Contatos, values that neither write method sends. AlterarEntregador stands apart: it
 * sets the collaborator on the PEDIDOS row, not on Delivery.
 */
using System;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsDelivery : clsConexao
    {
        /// <summary>
        /// Text starts empty and Frete starts at 0, so a freshly built object can be saved without
        /// sending null text. Status starts as "I", and the three nullable values start as null.
        /// </summary>
        public clsDelivery(string conexao)
            : base(conexao)
        {
            //Inicialização de variaveis
            CodigoPedido = 0;
            Nome = "";
            FonePrincipal = "";
            FoneRecados = "";
            FoneCelular = "";
            Endereco = "";
            Bairro = "";
            Complemento = "";
            Cidade = "";
            Cep = "";
            Uf = "";
            Frete = 0;
            Status = "I";
            Observacao = "";
            CodigoContato = null;
            CnpjOuCpf = "";
            RgOuIe = "";
            CodigoTaxaEntrega = null;
            DataNascimento = null;
            Referencia = "";
        }

        /// <summary>
        /// Key of the Delivery row, supplied by the caller. No statement here asks the database to
        /// generate it.
        /// </summary>
        public int CodigoPedido { get; set; }
        public string Nome { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneRecados { get; set; }
        public string FoneCelular { get; set; }
        public string Endereco { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Cep { get; set; }
        public string Uf { get; set; }
        public decimal Frete { get; set; }
        public string Status { get; set; }
        public string Observacao { get; set; }
        /// <summary>
        /// Link to the contact. Both writes store it, and Pesquisar also uses it as the join key to
        /// fetch CodigoTaxaEntrega and DataNascimento.
        /// </summary>
        public int? CodigoContato { get; set; }
        public string CnpjOuCpf { get; set; }
        public string RgOuIe { get; set; }
        /// <summary>
        /// Filled only by Pesquisar from the joined Contatos row. Neither Inserir nor Alterar
        /// writes it, so setting it changes nothing in the database.
        /// </summary>
        public int? CodigoTaxaEntrega { get; set; }
        public DateTime? DataNascimento { get; set; }
        public string Complemento { get; set; }
        public string Referencia { get; set; }

        public void Inserir()
        {

            try
            {
                // Existe only checks for the row and leaves the properties untouched, so Alterar
                // writes the caller's current values in the update path.
                if (!Existe(this.CodigoPedido))
                {
                    // There is no RETURNING here: CodigoPedido is written exactly as given, so it
                    // must already hold the order's code before Inserir is called.
                    objCommand.CommandText = "INSERT INTO " +
                                                "Delivery " +
                                                  "(CodigoPedido, Nome, FonePrincipal, FoneRecados, FoneCelular, Endereco, Bairro, Cidade, Cep, Uf, Frete, Status, Observacao, CodigoContato, CnpjOuCpf, RgOuIe, Complemento, Referencia) " +
                                                "VALUES (" +
                                                  "@CodigoPedido, @Nome, @FonePrincipal, @FoneRecados, @FoneCelular, @Endereco, @Bairro, @Cidade, @Cep, @Uf, @Frete, @Status, @Observacao, @CodigoContato, @CnpjOuCpf, @RgOuIe, @Complemento, @Referencia)";

                    // Removes the @CodigoPedido parameter that Existe just left on the shared
                    // command, before the insert's own set is added.
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = this.CodigoPedido;
                    objCommand.Parameters.Add("@Nome", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Nome;
                    objCommand.Parameters.Add("@FonePrincipal", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.FonePrincipal;
                    objCommand.Parameters.Add("@FoneRecados", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.FoneRecados;
                    objCommand.Parameters.Add("@FoneCelular", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.FoneCelular;
                    objCommand.Parameters.Add("@Endereco", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Endereco;
                    objCommand.Parameters.Add("@Bairro", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Bairro;
                    objCommand.Parameters.Add("@Cidade", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Cidade;
                    objCommand.Parameters.Add("@Cep", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Cep;
                    objCommand.Parameters.Add("@Uf", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Uf;
                    objCommand.Parameters.Add("@Frete", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = this.Frete;
                    objCommand.Parameters.Add("@Status", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Status;
                    objCommand.Parameters.Add("@Observacao", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Observacao;
                    // AddWithValue rather than a typed Add, so the nullable code is passed as it
                    // is and its type is taken from the value.
                    objCommand.Parameters.AddWithValue("@CodigoContato", this.CodigoContato);
                    objCommand.Parameters.Add("@CnpjOuCpf", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.CnpjOuCpf;
                    objCommand.Parameters.Add("@RgOuIe", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.RgOuIe;
                    objCommand.Parameters.Add("@Complemento", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Complemento;
                    objCommand.Parameters.Add("@Referencia", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Referencia;

                    // Opened again here because Existe closed the connection in its own finally
                    // after the check.
                    objConn.Open();
                    objCommand.ExecuteNonQuery();
                }
                else
                {
                    // Alterar opens and closes the connection itself. The finally below then
                    // closes it once more after Alterar returns.
                    Alterar();
                }
            }
            catch (System.Exception ex)
            { throw new System.Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }
        }

        /// <summary>
        /// Counts the Delivery rows for the order code and reports whether there are any. It has no
        /// catch, so a failure travels to Inserir's handler and is wrapped there like any other
        /// error.
        /// </summary>
        private bool Existe(int codigoPedido)
        {
            try
            {
                objCommand.CommandText = "SELECT COUNT(*) FROM Delivery WHERE CodigoPedido=@CodigoPedido";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoPedido;
                objConn.Open();
                // COUNT(*) always returns exactly one row, so the scalar is never null here. A
                // count of 0 means absent; 1 or more means present.
                return Convert.ToInt32(objCommand.ExecuteScalar()) > 0;
            }
            finally
            { objConn.Close(); }
        }

        /// <summary>
        /// Rewrites every stored field of the row for CodigoPedido from the properties; the key
        /// itself appears only in the WHERE. If no row matches, nothing changes and no error is
        /// raised.
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText = "UPDATE " +
                                            "Delivery " +
                                          "SET " +
                                            "Nome=@Nome, FonePrincipal=@FonePrincipal, FoneRecados=@FoneRecados, FoneCelular=@FoneCelular, Endereco=@Endereco, Bairro=@Bairro, " +
                                            "Cidade=@Cidade, Cep=@Cep, Uf=@Uf, Frete=@Frete, Status=@Status, Observacao=@Observacao, CodigoContato=@CodigoContato, CnpjOuCpf=@CnpjOuCpf, RgOuIe=@RgOuIe, Complemento=@Complemento, Referencia=@Referencia " +
                                          "WHERE CodigoPedido=@CodigoPedido";

                // Needed because the shared command may still hold parameters from Existe or from
                // any earlier call.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Nome", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Nome;
                objCommand.Parameters.Add("@FonePrincipal", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.FonePrincipal;
                objCommand.Parameters.Add("@FoneRecados", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.FoneRecados;
                objCommand.Parameters.Add("@FoneCelular", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.FoneCelular;
                objCommand.Parameters.Add("@Endereco", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Endereco;
                objCommand.Parameters.Add("@Bairro", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Bairro;
                objCommand.Parameters.Add("@Cidade", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Cidade;
                objCommand.Parameters.Add("@Cep", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Cep;
                objCommand.Parameters.Add("@Uf", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Uf;
                objCommand.Parameters.Add("@Frete", FirebirdSql.Data.FirebirdClient.FbDbType.Decimal).Value = this.Frete;
                objCommand.Parameters.Add("@Status", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Status;
                objCommand.Parameters.Add("@Observacao", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Observacao;
                objCommand.Parameters.AddWithValue("@CodigoContato", this.CodigoContato);
                objCommand.Parameters.Add("@CnpjOuCpf", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.CnpjOuCpf;
                objCommand.Parameters.Add("@RgOuIe", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.RgOuIe;
                objCommand.Parameters.Add("@Complemento", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Complemento;
                objCommand.Parameters.Add("@Referencia", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = this.Referencia;
                objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = this.CodigoPedido;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            { throw new System.Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }
        }

        /// <summary>
        /// Changes only the PEDIDOS row whose Codigo is codPedido, setting its CODIGOCOLABORADOR to
        /// the given contact. It neither reads nor writes this object's properties or the Delivery
        /// table.
        /// </summary>
        public void AlterarEntregador(int codPedido, int codigoContatoEntregador)
        {

            try
            {
                objCommand.CommandText = "UPDATE " +
                                            "PEDIDOS " +
                                          "SET " +
                                            "CODIGOCOLABORADOR=@CODIGOCOLABORADOR " +
                                          "WHERE Codigo=@CodigoPedido";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CODIGOCOLABORADOR", FirebirdSql.Data.FirebirdClient.FbDbType.VarChar).Value = codigoContatoEntregador;
                objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codPedido;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            { throw new System.Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }
        }

        /// <summary>
        /// Returns true and overwrites every property when the order has a Delivery row. Otherwise
        /// it returns false and leaves the properties as they were.
        /// </summary>
        public bool Pesquisar(int codigoPedido)
        {
            var encontrado = false;
            try
            {
                // LEFT JOIN keeps the delivery row even without a matching contact, either because
                // CodigoContato is null or because no contact has that code. In that case the two
                // Contatos columns come back null.
                objCommand.CommandText = "SELECT Delivery.*, Contatos.CodigoTaxaEntrega, Contatos.DataNascimento FROM Delivery LEFT JOIN Contatos ON Contatos.Codigo = Delivery.CodigoContato WHERE CodigoPedido=@CodigoPedido";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoPedido;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    CodigoPedido = Convert.ToInt32(objReader["CodigoPedido"]);
                    // Text columns pass through ToString, so a null column becomes an empty string
                    // rather than null.
                    Nome = objReader["Nome"].ToString();
                    FonePrincipal = objReader["FonePrincipal"].ToString();
                    FoneRecados = objReader["FoneRecados"].ToString();
                    FoneCelular = objReader["FoneCelular"].ToString();
                    Endereco = objReader["Endereco"].ToString();
                    Bairro = objReader["Bairro"].ToString();
                    Cidade = objReader["Cidade"].ToString();
                    Cep = objReader["Cep"].ToString();
                    Uf = objReader["Uf"].ToString();
                    Frete = CALVONO.Common.Helper.ToDecimal(objReader["Frete"]);
                    Status = objReader["Status"].ToString();
                    Observacao = objReader["Observacao"].ToString();
                    CodigoContato = CALVONO.Common.Helper.ToInt32OrNull(objReader["CodigoContato"]);
                    CnpjOuCpf = objReader["CnpjOuCpf"].ToString();
                    RgOuIe = objReader["RgOuIe"].ToString();
                    // These two come only from the joined Contatos row, not from Delivery, which
                    // is why the write methods have no parameters for them.
                    CodigoTaxaEntrega = ReaderToNullInt32(objReader["CodigoTaxaEntrega"]);
                    DataNascimento = ReaderToNullDateTime(objReader["DataNascimento"]);
                    Complemento = objReader["Complemento"].ToString();
                    Referencia = objReader["Referencia"].ToString();
                    encontrado = true;
                }// fecha if
                // The reader must be closed before the connection is closed in finally.
                objReader.Close();
            }
            catch (System.Exception ex){ throw new System.Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }

            return encontrado;
        }

        /// <summary>
        /// Removes only the Delivery row for the order; the PEDIDOS row and the contact stay.
        /// Deleting a code that has no row raises no error.
        /// </summary>
        public void Excluir(int codigoPedido)
        {
            try
            {
                objCommand.CommandText = "DELETE FROM Delivery WHERE CodigoPedido=@CodigoPedido";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoPedido", FirebirdSql.Data.FirebirdClient.FbDbType.Integer).Value = codigoPedido;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            { throw new System.Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }
        }
    }
}
