/*
 * Reads, writes and searches contact rows in a Firebird database through an instance that also
 * holds one contact's values: the Pesquisar overloads fill its properties, and Inserir and Alterar
 * write them back. Every data method reuses the command, connection, reader and adapter inherited
 * from clsConexao, clearing the parameter list and replacing the SQL text each time, so statements
 * on one instance must run one after another. Writes and single-row lookups open the connection
 * themselves and close it in finally, while listings leave that to the adapter's Fill. Deletion is
 * soft: Excluir stamps DataDelete, listings hide rows that have it set, and Alterar clears it
 * again. The two client listings call private filter builders that add their own parameters to the
 * shared command, so those builders must run after the parameters are cleared and before the query
 * executes.
 */
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;

namespace CALVONO.Consumer.Data.DbClient
{
    /// <summary>
    /// Each instance carries one contact's column values: the lookups fill them from a row, and
    /// Inserir and Alterar copy them into SQL parameters.
    /// </summary>
    public class clsContatos : clsConexao
    {
        /// <summary>
        /// Starts every text field at "", the numeric fields at zero, BloquearVendaAposLimite at
        /// "N" and ArquivarFiado at 'N', so a fresh instance can be inserted with few null text
        /// columns; Tipo, Numero and ContribuinteIcms are not assigned here and stay null until the
        /// caller sets them.
        /// </summary>
        public clsContatos(string conexao)
            : base(conexao)
        {
            this.Nome = "";
            this.FonePrincipal = "";
            this.FoneRecados = "";
            this.FoneCelular = "";
            this.Email = "";
            this.Endereco = "";
            this.Bairro = "";
            this.Cidade = "";
            this.Uf = "";
            this.Cep = "";
            this.CnpjOuCpf = "";
            this.RgOuIe = "";
            this.CodigoTaxaEntrega = null;
            this.DataNascimento = null;
            this.Complemento = "";
            this.LimiteCreditoContaCorrente = 00.00M;
            this.BloquearVendaAposLimite = "N";
            this.SaldoAtualContaCorrente = 00.00M;
            this.ComissaoColaborador = 00;
            this.Referencia = "";
            this.CodigoClienteOrigem = null;
            this.Sexo = "";
            this.Lat = null;
            this.Lon = null;
            this.DataInsert = null;
            this.DataDelete = null;
            this.ArquivarFiado = 'N';
            this.CodigoMunicipio = null;
            this.CodigoTipoDocumentoDestinatario = null;
            this.IcmsDesonDiminuiValorNF = 0;
            this.Observacao = "";
        }
        /// <summary>
        /// Row key: Inserir sets it from the RETURNING clause, each lookup sets it from the found
        /// row, and Alterar uses it in its WHERE clause.
        /// </summary>
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneRecados { get; set; }
        public string FoneCelular { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public string Tipo { get; set; }
        public string CnpjOuCpf { get; set; }
        public string RgOuIe { get; set; }
        public int? CodigoTaxaEntrega { get; set; }
        public DateTime? DataNascimento { get; set; }
        public string Complemento { get; set; }
        public decimal LimiteCreditoContaCorrente { get; set; }
        public string BloquearVendaAposLimite { get; set; }
        /// <summary>
        /// Only AlterarSaldoAtual writes this value to the database; Inserir stores the literal 0
        /// and Alterar leaves the column alone.
        /// </summary>
        public decimal SaldoAtualContaCorrente { get; set; }
        public int ComissaoColaborador { get; set; }
        public string Referencia { get; set; }
        public int? CodigoMunicipio { get; set; }
        public int? CodigoClienteOrigem { get; set; }
        public string Sexo { get; set; }
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        /// <summary>
        /// Inserir ignores this property and stores the current local time instead.
        /// </summary>
        public DateTime? DataInsert { get; set; }
        /// <summary>
        /// No method writes this property to the database; Excluir sets the column with
        /// CURRENT_DATE and Alterar resets it to NULL.
        /// </summary>
        public DateTime? DataDelete { get; set; }        
        public string Numero { get; set; }        
        public Int16? ContribuinteIcms { get; set; }
        public char ArquivarFiado { get; set; }
        public Int16? CodigoTipoDocumentoDestinatario { get; set; }
        public Int16 IcmsDesonDiminuiValorNF { get; set; }        
        public string Observacao { get; set; }        

        /// <summary>
        /// Inserts the current property values as a new row and stores the generated key in Codigo,
        /// so the same instance can be passed to Alterar or AlterarSaldoAtual afterwards.
        /// </summary>
        public void Inserir()
        {
            try
            {
                // SaldoAtualContaCorrente goes in as the literal 0 rather than a parameter, so any
                // balance set on the instance before inserting is not stored.
                objCommand.CommandText = @"INSERT INTO Contatos (Nome, FonePrincipal, FoneRecados, FoneCelular, Endereco, Bairro, Cidade, Cep, Uf, Tipo, Email, CnpjOuCpf, RgOuIe, CodigoTaxaEntrega, DataNascimento, Complemento, LimiteCreditoContaCorrente, BloquearVendaAposLimite, SaldoAtualContaCorrente, ComissaoColaborador, Referencia, CodigoClienteOrigem, Sexo, DataInsert, Lat, Lon, Numero, ContribuinteIcms, ArquivarFiado, CodigoMunicipio, CodigoTipoDocumentoDestinatario, IcmsDesonDiminuiValorNF, Observacao) VALUES (@Nome, @FonePrincipal, @FoneRecados, @FoneCelular, @Endereco, @Bairro, @Cidade, @Cep, @Uf, @Tipo, @Email, @CnpjOuCpf, @RgOuIe, @CodigoTaxaEntrega, @DataNascimento, @Complemento, @LimiteCreditoContaCorrente, @BloquearVendaAposLimite, 0, @ComissaoColaborador, @Referencia, @CodigoClienteOrigem, @Sexo, @DataInsert, @Lat, @Lon, @Numero, @ContribuinteIcms, @ArquivarFiado, @CodigoMunicipio, @CodigoTipoDocumentoDestinatario, @IcmsDesonDiminuiValorNF, @Observacao) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Nome", FbDbType.VarChar).Value = this.Nome;
                objCommand.Parameters.Add("@FonePrincipal", FbDbType.VarChar).Value = this.FonePrincipal;
                objCommand.Parameters.Add("@FoneRecados", FbDbType.VarChar).Value = this.FoneRecados;
                objCommand.Parameters.Add("@FoneCelular", FbDbType.VarChar).Value = this.FoneCelular;
                objCommand.Parameters.Add("@Endereco", FbDbType.VarChar).Value = this.Endereco;
                objCommand.Parameters.Add("@Bairro", FbDbType.VarChar).Value = this.Bairro;
                objCommand.Parameters.Add("@Cidade", FbDbType.VarChar).Value = this.Cidade;
                objCommand.Parameters.Add("@Cep", FbDbType.VarChar).Value = this.Cep;
                objCommand.Parameters.Add("@Uf", FbDbType.VarChar).Value = this.Uf;
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = this.Tipo;
                objCommand.Parameters.Add("@Email", FbDbType.VarChar).Value = this.Email;
                objCommand.Parameters.Add("@CnpjOuCpf", FbDbType.VarChar).Value = this.CnpjOuCpf;
                objCommand.Parameters.Add("@RgOuIe", FbDbType.VarChar).Value = this.RgOuIe;
                objCommand.Parameters.Add("@CodigoTaxaEntrega", FbDbType.Integer).Value = this.CodigoTaxaEntrega;
                objCommand.Parameters.Add("@DataNascimento", FbDbType.Date).Value = this.DataNascimento;
                objCommand.Parameters.Add("@Complemento", FbDbType.VarChar).Value = this.Complemento;
                objCommand.Parameters.Add("@LimiteCreditoContaCorrente", FbDbType.Decimal).Value = this.LimiteCreditoContaCorrente;
                objCommand.Parameters.Add("@BloquearVendaAposLimite", FbDbType.VarChar).Value = this.BloquearVendaAposLimite;
                objCommand.Parameters.Add("@ComissaoColaborador", FbDbType.Integer).Value = this.ComissaoColaborador;
                objCommand.Parameters.Add("@Referencia", FbDbType.VarChar).Value = this.Referencia;

                // These parameters are added without an explicit FbDbType, so the provider picks
                // the type from the .NET value.
                objCommand.Parameters.AddWithValue("@CodigoClienteOrigem", this.CodigoClienteOrigem);
                objCommand.Parameters.AddWithValue("@Sexo", this.Sexo);
                // DataInsert comes from the client clock at call time, not from the DataInsert
                // property.
                objCommand.Parameters.AddWithValue("@DataInsert", DateTime.Now);
                objCommand.Parameters.AddWithValue("@Lat", this.Lat);
                objCommand.Parameters.AddWithValue("@Lon", this.Lon);
                objCommand.Parameters.AddWithValue("@Numero", this.Numero);
                objCommand.Parameters.AddWithValue("@ContribuinteIcms", this.ContribuinteIcms);
                objCommand.Parameters.AddWithValue("@ArquivarFiado", this.ArquivarFiado);
                objCommand.Parameters.AddWithValue("@CodigoMunicipio", this.CodigoMunicipio);
                objCommand.Parameters.AddWithValue("@CodigoTipoDocumentoDestinatario", this.CodigoTipoDocumentoDestinatario);
                objCommand.Parameters.AddWithValue("@IcmsDesonDiminuiValorNF", this.IcmsDesonDiminuiValorNF);
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = this.Observacao;

                objConn.Open();
                // ExecuteScalar returns the single value produced by RETURNING Codigo, which
                // Convert.ToInt32 turns into the new key.
                this.Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception Erro)
            {
                // Any failure is rewrapped in a plain Exception with the same message and the
                // original kept as InnerException, so callers that catch provider-specific
                // exception types see them only through InnerException.
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                // Runs on success and on failure, so the connection is released after every call
                // even when the insert throws.
                objConn.Close();
            }
        }

        /// <summary>
        /// Overwrites the row whose Codigo equals this.Codigo with every editable property, so the
        /// instance should normally be loaded with Pesquisar first; any property still at its
        /// constructor default overwrites the stored value.
        /// </summary>
        public void Alterar()
        {
            try
            {
                // DataDelete=NULL means saving a soft-deleted contact restores it;
                // SaldoAtualContaCorrente and DataInsert are not in the SET list and keep their
                // stored values.
                objCommand.CommandText = @"UPDATE Contatos SET DataDelete=NULL, Nome=@Nome, FonePrincipal=@FonePrincipal, FoneRecados=@FoneRecados, FoneCelular=@FoneCelular, Endereco=@Endereco, Bairro=@Bairro, Cidade=@Cidade, Cep=@Cep, Uf=@Uf, Tipo=@Tipo, Email=@Email, CnpjOuCpf=@CnpjOuCpf, RgOuIe=@RgOuIe, CodigoTaxaEntrega=@CodigoTaxaEntrega, DataNascimento=@DataNascimento, Complemento=@Complemento, LimiteCreditoContaCorrente=@LimiteCreditoContaCorrente, BloquearVendaAposLimite=@BloquearVendaAposLimite, ComissaoColaborador=@ComissaoColaborador, Referencia=@Referencia, CodigoClienteOrigem=@CodigoClienteOrigem, Sexo=@Sexo, Lat=@Lat, Lon=@Lon, Numero=@Numero, ContribuinteIcms=@ContribuinteIcms, ArquivarFiado=@ArquivarFiado, CodigoMunicipio=@CodigoMunicipio, CodigoTipoDocumentoDestinatario=@CodigoTipoDocumentoDestinatario, IcmsDesonDiminuiValorNF=@IcmsDesonDiminuiValorNF, Observacao=@Observacao  WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Nome", FbDbType.VarChar).Value = this.Nome;
                objCommand.Parameters.Add("@FonePrincipal", FbDbType.VarChar).Value = this.FonePrincipal;
                objCommand.Parameters.Add("@FoneRecados", FbDbType.VarChar).Value = this.FoneRecados;
                objCommand.Parameters.Add("@FoneCelular", FbDbType.VarChar).Value = this.FoneCelular;
                objCommand.Parameters.Add("@Endereco", FbDbType.VarChar).Value = this.Endereco;
                objCommand.Parameters.Add("@Bairro", FbDbType.VarChar).Value = this.Bairro;
                objCommand.Parameters.Add("@Cidade", FbDbType.VarChar).Value = this.Cidade;
                objCommand.Parameters.Add("@Cep", FbDbType.VarChar).Value = this.Cep;
                objCommand.Parameters.Add("@Uf", FbDbType.VarChar).Value = this.Uf;
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = this.Tipo;
                objCommand.Parameters.Add("@Email", FbDbType.VarChar).Value = this.Email;
                objCommand.Parameters.Add("@CnpjOuCpf", FbDbType.VarChar).Value = this.CnpjOuCpf;
                objCommand.Parameters.Add("@RgOuIe", FbDbType.VarChar).Value = this.RgOuIe;
                objCommand.Parameters.Add("@CodigoTaxaEntrega", FbDbType.Integer).Value = this.CodigoTaxaEntrega;
                objCommand.Parameters.Add("@DataNascimento", FbDbType.Date).Value = this.DataNascimento;
                objCommand.Parameters.Add("@Complemento", FbDbType.VarChar).Value = this.Complemento;
                objCommand.Parameters.Add("@LimiteCreditoContaCorrente", FbDbType.Decimal).Value = this.LimiteCreditoContaCorrente;
                objCommand.Parameters.Add("@BloquearVendaAposLimite", FbDbType.VarChar).Value = this.BloquearVendaAposLimite;
                objCommand.Parameters.Add("@ComissaoColaborador", FbDbType.Integer).Value = this.ComissaoColaborador;
                objCommand.Parameters.Add("@Referencia", FbDbType.VarChar).Value = this.Referencia;
                // With Codigo still 0 from an unloaded instance, the WHERE matches only a row
                // whose key is 0, and ExecuteNonQuery's affected-row count is ignored, so an
                // update that hits no row raises no error.
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = this.Codigo;
                objCommand.Parameters.AddWithValue("@CodigoClienteOrigem", this.CodigoClienteOrigem);
                objCommand.Parameters.AddWithValue("@Sexo", this.Sexo);
                objCommand.Parameters.AddWithValue("@Lat", this.Lat);
                objCommand.Parameters.AddWithValue("@Lon", this.Lon);
                objCommand.Parameters.AddWithValue("@Numero", this.Numero);
                objCommand.Parameters.AddWithValue("@ContribuinteIcms", this.ContribuinteIcms);
                objCommand.Parameters.AddWithValue("@ArquivarFiado", this.ArquivarFiado);
                objCommand.Parameters.AddWithValue("@CodigoMunicipio", this.CodigoMunicipio);
                objCommand.Parameters.AddWithValue("@CodigoTipoDocumentoDestinatario", this.CodigoTipoDocumentoDestinatario);
                objCommand.Parameters.AddWithValue("@IcmsDesonDiminuiValorNF", this.IcmsDesonDiminuiValorNF);
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = this.Observacao;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Writes this instance's SaldoAtualContaCorrente to the row given by the codigo argument,
        /// not this.Codigo, so the caller sets the property first; e.g. SaldoAtualContaCorrente =
        /// 150.00M with codigo 42 changes only row 42's balance to 150.00.
        /// </summary>
        public void AlterarSaldoAtual(int codigo)
        {
            try
            {
                objCommand.CommandText = @"UPDATE Contatos SET SaldoAtualContaCorrente=@SaldoAtualContaCorrente WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@SaldoAtualContaCorrente", FbDbType.Decimal).Value = this.SaldoAtualContaCorrente;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
        }        

        /// <summary>
        /// Updates only the coordinates of one contact row, leaving every other column and the
        /// instance's own Lat and Lon properties untouched.
        /// </summary>
        public void AlterarLatLon(int codigo, double? lat, double? lon)
        {
            try
            {
                objCommand.CommandText = @"UPDATE Contatos SET Lat=@Lat, Lon=@Lon WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Codigo", codigo);
                objCommand.Parameters.AddWithValue("@Lat", lat);
                objCommand.Parameters.AddWithValue("@Lon", lon);

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Same shape as AlterarLatLon but against the Endereco table and keyed by the address
        /// Codigo; no Principal test is made, so whichever address code is passed is the row
        /// updated.
        /// </summary>
        public void AlterarLatLonEnderecoPrincipal(int codigoEndereco, double? lat, double? lon)
        {
            try
            {
                objCommand.CommandText = @"UPDATE Endereco SET Lat=@Lat, Lon=@Lon WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Codigo", codigoEndereco);
                objCommand.Parameters.AddWithValue("@Lat", lat);
                objCommand.Parameters.AddWithValue("@Lon", lon);

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Loads the row with the given key into this instance and returns true, or returns false
        /// when no row matches; soft-deleted rows are found as well because DataDelete is not
        /// tested.
        /// </summary>
        public Boolean Pesquisar(int codigo)
        {
            Boolean Status = false;
            // These two are reset before the query, so after a miss they hold 0 and "S" while
            // every other property keeps whatever it held before the call.
            this.LimiteCreditoContaCorrente = 00.00M;
            this.BloquearVendaAposLimite = "S";
            try
            {
                objCommand.CommandText = @"SELECT * FROM Contatos WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;

                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // Only the first returned row is read; the properties change only when a row
                // exists.
                if (objReader.Read())
                {
                    this.Codigo = Convert.ToInt32(objReader["Codigo"]);
                    // Text columns go through ToString, which turns a database NULL (DBNull) into
                    // an empty string rather than null.
                    this.Nome = objReader["Nome"].ToString();
                    this.FonePrincipal = objReader["FonePrincipal"].ToString();
                    this.FoneRecados = objReader["FoneRecados"].ToString();
                    this.FoneCelular = objReader["FoneCelular"].ToString();
                    this.Endereco = objReader["Endereco"].ToString();
                    this.Bairro = objReader["Bairro"].ToString();
                    this.Cidade = objReader["Cidade"].ToString();
                    this.Cep = objReader["Cep"].ToString();
                    this.Uf = objReader["Uf"].ToString();
                    this.Tipo = objReader["Tipo"].ToString();
                    this.Email = objReader["Email"].ToString();
                    this.CnpjOuCpf = objReader["CnpjOuCpf"].ToString();
                    this.RgOuIe = objReader["RgOuIe"].ToString();
                    this.CodigoTaxaEntrega = ReaderToNullInt32(objReader["CodigoTaxaEntrega"]);
                    this.DataNascimento = ReaderToNullDateTime(objReader["DataNascimento"]);
                    this.Complemento = objReader["Complemento"].ToString();
                    // Convert.ToDecimal and Convert.ToInt32 do not accept DBNull, so a NULL in
                    // LimiteCreditoContaCorrente, SaldoAtualContaCorrente or ComissaoColaborador
                    // makes the lookup throw instead of returning.
                    this.LimiteCreditoContaCorrente = Convert.ToDecimal(objReader["LimiteCreditoContaCorrente"]);
                    this.BloquearVendaAposLimite = objReader["BloquearVendaAposLimite"].ToString();
                    this.SaldoAtualContaCorrente = Convert.ToDecimal(objReader["SaldoAtualContaCorrente"]);
                    this.ComissaoColaborador = Convert.ToInt32(objReader["ComissaoColaborador"]);
                    this.Referencia = objReader["Referencia"].ToString();
                    this.CodigoClienteOrigem = Common.Helper.ToInt32OrNull(objReader["CodigoClienteOrigem"]);
                    this.Sexo = Common.Helper.ToStringOrNull(objReader["Sexo"]);
                    this.Lat = Common.Helper.ToDoubleOrNull(objReader["Lat"]);
                    this.Lon = Common.Helper.ToDoubleOrNull(objReader["Lon"]);
                    this.DataInsert = Common.Helper.ToDateTimeOrNull(objReader["DataInsert"]);
                    this.DataDelete = Common.Helper.ToDateTimeOrNull(objReader["DataDelete"]);
                    this.Numero = objReader["Numero"].ToString();
                    this.ContribuinteIcms = Common.Helper.ToInt16OrNull(objReader["ContribuinteIcms"]);
                    this.ArquivarFiado = Common.Helper.ToChar(objReader["ArquivarFiado"]);
                    this.CodigoMunicipio = Common.Helper.ToInt32OrNull(objReader["CodigoMunicipio"]);
                    this.CodigoTipoDocumentoDestinatario = Common.Helper.ToInt16OrNull(objReader["CodigoTipoDocumentoDestinatario"]);
                    this.IcmsDesonDiminuiValorNF = Common.Helper.ToInt16(objReader["IcmsDesonDiminuiValorNF"]);
                    this.Observacao = Common.Helper.ToStringOrNull(objReader["Observacao"]);
                    
                    Status = true;
                }
                // The reader is closed here, before finally closes the connection, so the shared
                // reader field is not left open on the normal path.
                objReader.Close();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
            return Status;
        }

        /// <summary>
        /// Loads the first contact whose FonePrincipal equals telefone exactly, so the formatting
        /// must match the stored text; unlike the key lookup it does not reset the credit fields
        /// first, it includes soft-deleted rows, and with no ORDER BY the row chosen among
        /// duplicates is whichever the database returns first.
        /// </summary>
        public Boolean Pesquisar(string telefone)
        {
            Boolean Status = false;
            try
            {
                // The comparison is on the raw stored text; separators are not stripped here as
                // they are in BuscarClientesPorTelefonePrincipal.
                objCommand.CommandText = @"SELECT * FROM Contatos WHERE FonePrincipal=@FonePrincipal";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@FonePrincipal", FbDbType.VarChar).Value = telefone;

                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    this.Codigo = Convert.ToInt32(objReader["Codigo"]);
                    this.Nome = objReader["Nome"].ToString();
                    this.FonePrincipal = objReader["FonePrincipal"].ToString();
                    this.FoneRecados = objReader["FoneRecados"].ToString();
                    this.FoneCelular = objReader["FoneCelular"].ToString();
                    this.Endereco = objReader["Endereco"].ToString();
                    this.Bairro = objReader["Bairro"].ToString();
                    this.Cidade = objReader["Cidade"].ToString();
                    this.Cep = objReader["Cep"].ToString();
                    this.Uf = objReader["Uf"].ToString();
                    this.Tipo = objReader["Tipo"].ToString();
                    this.Email = objReader["Email"].ToString();
                    this.CnpjOuCpf = objReader["CnpjOuCpf"].ToString();
                    this.RgOuIe = objReader["RgOuIe"].ToString();
                    this.CodigoTaxaEntrega = ReaderToNullInt32(objReader["CodigoTaxaEntrega"]);
                    this.DataNascimento = ReaderToNullDateTime(objReader["DataNascimento"]);
                    this.Complemento = objReader["Complemento"].ToString();
                    this.LimiteCreditoContaCorrente = Convert.ToDecimal(objReader["LimiteCreditoContaCorrente"]);
                    this.BloquearVendaAposLimite = objReader["BloquearVendaAposLimite"].ToString();
                    this.SaldoAtualContaCorrente = Convert.ToDecimal(objReader["SaldoAtualContaCorrente"]);
                    this.ComissaoColaborador = Convert.ToInt32(objReader["ComissaoColaborador"]);
                    this.Referencia = objReader["Referencia"].ToString();
                    this.CodigoClienteOrigem = Common.Helper.ToInt32OrNull(objReader["CodigoClienteOrigem"]);                    
                    this.Sexo = Common.Helper.ToStringOrNull(objReader["Sexo"]);                    

                    this.Lat = Common.Helper.ToDoubleOrNull(objReader["Lat"]);
                    this.Lon = Common.Helper.ToDoubleOrNull(objReader["Lon"]);
                    this.DataInsert = Common.Helper.ToDateTimeOrNull(objReader["DataInsert"]);
                    this.DataDelete = Common.Helper.ToDateTimeOrNull(objReader["DataDelete"]);
                    this.Numero = objReader["Numero"].ToString();
                    this.ContribuinteIcms = Common.Helper.ToInt16OrNull(objReader["ContribuinteIcms"]);
                    this.ArquivarFiado = Common.Helper.ToChar(objReader["ArquivarFiado"]);
                    this.CodigoMunicipio = Common.Helper.ToInt32OrNull(objReader["CodigoMunicipio"]);
                    this.CodigoTipoDocumentoDestinatario = Common.Helper.ToInt16OrNull(objReader["CodigoTipoDocumentoDestinatario"]);
                    this.IcmsDesonDiminuiValorNF = Common.Helper.ToInt16(objReader["IcmsDesonDiminuiValorNF"]);
                    this.Observacao = Common.Helper.ToStringOrNull(objReader["Observacao"]);

                    Status = true;
                }
                objReader.Close();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
            return Status;
        }

        /// <summary>
        /// Same as the phone lookup but requires both Nome and FonePrincipal to match exactly;
        /// returns false when either differs.
        /// </summary>
        public Boolean Pesquisar(string nome, string telefonePrincipal)
        {
            Boolean Status = false;
            try
            {
                // Parameters are added in a different order from their appearance in the SQL text
                // and are matched by name.
                objCommand.CommandText = @"SELECT * FROM Contatos WHERE FonePrincipal=@FonePrincipal AND Nome=@Nome";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Nome", FbDbType.VarChar).Value = nome;
                objCommand.Parameters.Add("@FonePrincipal", FbDbType.VarChar).Value = telefonePrincipal;

                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    this.Codigo = Convert.ToInt32(objReader["Codigo"]);
                    this.Nome = objReader["Nome"].ToString();
                    this.FonePrincipal = objReader["FonePrincipal"].ToString();
                    this.FoneRecados = objReader["FoneRecados"].ToString();
                    this.FoneCelular = objReader["FoneCelular"].ToString();
                    this.Endereco = objReader["Endereco"].ToString();
                    this.Bairro = objReader["Bairro"].ToString();
                    this.Cidade = objReader["Cidade"].ToString();
                    this.Cep = objReader["Cep"].ToString();
                    this.Uf = objReader["Uf"].ToString();
                    this.Tipo = objReader["Tipo"].ToString();
                    this.Email = objReader["Email"].ToString();
                    this.CnpjOuCpf = objReader["CnpjOuCpf"].ToString();
                    this.RgOuIe = objReader["RgOuIe"].ToString();
                    this.CodigoTaxaEntrega = ReaderToNullInt32(objReader["CodigoTaxaEntrega"]);
                    this.DataNascimento = ReaderToNullDateTime(objReader["DataNascimento"]);
                    this.Complemento = objReader["Complemento"].ToString();
                    this.LimiteCreditoContaCorrente = Convert.ToDecimal(objReader["LimiteCreditoContaCorrente"]);
                    this.BloquearVendaAposLimite = objReader["BloquearVendaAposLimite"].ToString();
                    this.SaldoAtualContaCorrente = Convert.ToDecimal(objReader["SaldoAtualContaCorrente"]);
                    this.ComissaoColaborador = Convert.ToInt32(objReader["ComissaoColaborador"]);
                    this.Referencia = objReader["Referencia"].ToString();
                    this.CodigoClienteOrigem = Common.Helper.ToInt32OrNull(objReader["CodigoClienteOrigem"]);
                    this.Sexo = Common.Helper.ToStringOrNull(objReader["Sexo"]);

                    this.Lat = Common.Helper.ToDoubleOrNull(objReader["Lat"]);
                    this.Lon = Common.Helper.ToDoubleOrNull(objReader["Lon"]);
                    this.DataInsert = Common.Helper.ToDateTimeOrNull(objReader["DataInsert"]);
                    this.DataDelete = Common.Helper.ToDateTimeOrNull(objReader["DataDelete"]);
                    this.Numero = objReader["Numero"].ToString();
                    this.ContribuinteIcms = Common.Helper.ToInt16OrNull(objReader["ContribuinteIcms"]);
                    this.ArquivarFiado = Common.Helper.ToChar(objReader["ArquivarFiado"]);
                    this.CodigoMunicipio = Common.Helper.ToInt32OrNull(objReader["CodigoMunicipio"]);
                    this.CodigoTipoDocumentoDestinatario = Common.Helper.ToInt16OrNull(objReader["CodigoTipoDocumentoDestinatario"]);
                    this.IcmsDesonDiminuiValorNF = Common.Helper.ToInt16(objReader["IcmsDesonDiminuiValorNF"]);
                    this.Observacao = Common.Helper.ToStringOrNull(objReader["Observacao"]);

                    Status = true;
                }
                objReader.Close();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
            return Status;
        }

        /// <summary>
        /// Soft-deletes a contact: it refuses when any user row is linked to the contact, otherwise
        /// it marks the name and stamps DataDelete, leaving the row in the table so the key lookup
        /// still finds it.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                // The user check runs through its own clsUsuarios instance built from the same
                // connection string, before this instance's command is touched.
                clsUsuarios objUsuarios = new clsUsuarios(this.Conexao);
                if (objUsuarios.ListarPorContato(codigo).Rows.Count > 0)
                {
                    // Thrown inside the try, so the catch below rewraps it with the same message
                    // and the caller receives it as a plain Exception.
                    throw new Exception("Não é possível excluir este contato porque ele está vinculado a um usuário.");
                }

                // The marker is prepended on every call, so excluding "Ana" twice gives "*Excluído
                // * Ana" and then "*Excluído * *Excluído * Ana"; DataDelete uses the database
                // server's date, and Alterar does not strip the marker unless Nome is changed.
                objCommand.CommandText = "UPDATE Contatos SET Nome = '*Excluído * ' || Nome, DataDelete = CURRENT_DATE WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Returns active contacts with the origin description from ClienteOrigem joined in, sorted
        /// by name; an empty tipo leaves the type filter out.
        /// </summary>
        public DataTable ListarTodos(string tipo)
        {
            DataTable Tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();

                // Columns are qualified only where the join makes a name ambiguous, such as
                // Contatos.Codigo against ClienteOrigem.Codigo.
                objCommand.CommandText = "SELECT Contatos.Codigo, Nome, FonePrincipal, FoneCelular, FoneRecados, Email, Endereco, Bairro, Cidade, Uf, Cep, CnpjOuCpf, RgOuIe, CodigoTaxaEntrega, DataNascimento, Complemento, LimiteCreditoContaCorrente, BloquearVendaAposLimite, SaldoAtualContaCorrente, ComissaoColaborador, Referencia, CodigoClienteOrigem, Sexo, DataInsert, Lat, Lon, Numero, ARQUIVARFIADO, " +
                        "ClienteOrigem.Descricao AS DescricaoClienteOrigem,  CodigoMunicipio, CodigoTipoDocumentoDestinatario, IcmsDesonDiminuiValorNF " +
                        "FROM Contatos " +
                        "LEFT JOIN ClienteOrigem ON ClienteOrigem.Codigo = Contatos.CodigoClienteOrigem " +
                        "WHERE Contatos.DataDelete IS NULL ";

                // The Tipo condition and its parameter are added together, so the parameter exists
                // only when the SQL text refers to it.
                if (tipo != "")
                {
                    objCommand.CommandText += "AND Tipo=@Tipo ";
                    objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = tipo;
                }

                objCommand.CommandText += " ORDER BY Nome";

                // DbDataAdapter.Fill opens the connection when it is closed and closes it again
                // afterwards, which is why the listing methods have no Open or Close of their own.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(Tabela);
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            return Tabela;
        }

        /// <summary>
        /// Returns only the key and the three phone columns of active contacts of type 'CF', as
        /// stored and without ordering.
        /// </summary>
        public DataTable ListarTodosParaBuscaTelefone()
        {
            DataTable Tabela = new DataTable();
            try
            {
                objCommand.Parameters.Clear();

                objCommand.CommandText = "SELECT Codigo, FonePrincipal, FoneCelular, FoneRecados " +
                                         " FROM CONTATOS" +
                                         " WHERE Tipo = 'CF' AND Contatos.DataDelete IS NULL";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(Tabela);
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            return Tabela;
        }

        /// <summary>
        /// Classe para Enum de filtros utilizados na listagem de clientes pdv (pdv\Cliente.aspx)
        /// </summary>
        public class classFiltroCliente
        {
            /// <summary>
            /// Label shown for the filter option; paired with the enum value that picks the SQL
            /// condition.
            /// </summary>
            public string Descricao { get; set; }
            public eFiltroCliente FiltroCliente { get; set; }
        }

        /// <summary>
        /// Enum de filtros utilizados na listagem de clientes pdv (pdv\Cliente.aspx)
        /// </summary>
        public enum eFiltroCliente
        {
            /// <summary>
            /// Each value selects one branch of the switch in PrepararFiltrosListarClientes and
            /// PrepararFiltrosListarClientes02; BuscaPadrao searches several columns at once.
            /// </summary>
            BuscaPadrao,
            Nome,
            Endereco,
            Telefone,
            CnpjOuCpf,
            Email
        }

        /// <summary>
        /// Retorna lista de filtros utizados na listagem de clientes pdv (pdv\Cliente.aspx)
        /// </summary>
        /// <returns></returns>
        public static List<classFiltroCliente> RetornaFiltrosCliente()
        {
            // Builds a new list on every call with one entry per eFiltroCliente value, in the
            // order the enum declares them, so callers can change their copy without affecting
            // later calls.
            return new List<classFiltroCliente>()
            {
                { new classFiltroCliente()
                    {
                        Descricao = "Busca Padrão",
                        FiltroCliente = eFiltroCliente.BuscaPadrao
                    }
                },
                { new classFiltroCliente()
                    {
                        Descricao = "Nome",
                        FiltroCliente = eFiltroCliente.Nome
                    }
                },
                { new classFiltroCliente()
                    {
                        Descricao = "Endereço",
                        FiltroCliente = eFiltroCliente.Endereco
                    }
                },
                 { new classFiltroCliente()
                    {
                        Descricao = "Telefone",
                        FiltroCliente = eFiltroCliente.Telefone
                    }
                },
                 { new classFiltroCliente()
                    {
                        Descricao = "CPF/CNPJ",
                        FiltroCliente = eFiltroCliente.CnpjOuCpf
                    }
                },
                 { new classFiltroCliente()
                    {
                        Descricao = "Email",
                        FiltroCliente = eFiltroCliente.Email
                    }
                },
            };
        }

        /// <summary>
        /// Mantém apenas códigos numéricos de uma lista separada por vírgulas
        /// </summary>
        private static string SanitizarListaCodigos(string lista)
        {
            // Result pieces are collected here and joined at the end, so the output never carries
            // empty entries between commas.
            List<string> codigos = new List<string>();
            // Each comma-separated piece is trimmed and parsed; pieces that are not whole numbers
            // within int range are dropped, and a null list would fail at Split, which is why
            // callers check for empty text first.
            foreach (string parte in lista.Split(','))
            {
                int codigo;
                if (int.TryParse(parte.Trim(), out codigo))
                {
                    // Writing back the parsed int normalizes the text, e.g. " 3, x,07,-2" becomes
                    // "3,7,-2".
                    codigos.Add(codigo.ToString());
                }
            }
            // With no valid code the result is NULL, so the caller's IN (NULL) matches nothing
            // instead of leaving an empty IN list, which is a SQL syntax error.
            return codigos.Count > 0 ? string.Join(",", codigos) : "NULL";
        }

        /// <summary>
        /// Retorna filtros sql
        /// </summary>
        /// <param name="exibirExcluidos"></param>
        /// <param name="termoPesquisa"></param>
        /// <param name="tagFiltro"></param>
        /// <param name="filtroCliente"></param>
        /// <returns></returns>
        private string PrepararFiltrosListarClientes(bool exibirExcluidos, string termoPesquisa, string tagFiltro, eFiltroCliente filtroCliente)
        {
            // Returns condition fragments that each start with " AND" and refer to Contatos
            // through alias c, ready to append after a WHERE; the parameters they need are added
            // to the shared command as a side effect, so this must run after Parameters.Clear and
            // before the same command executes.
            string filtro = string.Empty;

            // Soft-deleted rows are hidden unless the caller asks for them.
            if (!exibirExcluidos)
            {
                filtro += " AND c.DataDelete IS NULL";
            }

            if (!string.IsNullOrEmpty(termoPesquisa))
            {
                // Wrapping in % gives a contains match, e.g. "rua" becomes "%rua%"; any % or _
                // typed by the user is not escaped and acts as a wildcard.
                string termoPesquisaTratado = "%" + termoPesquisa + "%";

                // The text returned by StringExtensions.ExtrairNumerosStringPesquisa feeds the
                // comparisons against columns whose separators are stripped in SQL.
                string numerosPesquisa = StringExtensions.ExtrairNumerosStringPesquisa(termoPesquisaTratado);
                // Results shorter than three characters become "%NULL%", so a two-character run
                // like "12" does not match almost every phone or document; those comparisons then
                // match only stripped values containing the text NULL, while "1234" gives
                // "%1234%".
                string numerosPesquisaValida = numerosPesquisa.Length >= 3 ? "%" + numerosPesquisa + "%" : "%NULL%";

                // Only the branches whose SQL uses @TermoPesquisaSomenteNumeros add it, while
                // @TermoPesquisa is added after the switch for every branch.
                switch (filtroCliente)
                {
                    case eFiltroCliente.BuscaPadrao:
                        {
                            // Name, Endereco and Bairro use the wrapped term; FonePrincipal and
                            // FoneCelular lose '-', spaces and parentheses, and CnpjOuCpf loses
                            // '-', spaces, '/' and '.', before matching the digit pattern, e.g. a
                            // stored "(12) 3456-7890" becomes "1234567890" and matches "%3456%".
                            filtro += @" AND (
                          (c.Nome LIKE @TermoPesquisa)
                          OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros)
                          OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FoneCelular,   '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros)
                          OR (c.Endereco LIKE @TermoPesquisa)
                          OR (c.Bairro   LIKE @TermoPesquisa)
                          OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros))";

                            objCommand.Parameters.AddWithValue("@TermoPesquisaSomenteNumeros", numerosPesquisaValida);
                        }
                        break;
                    case eFiltroCliente.Nome:
                        {
                            // Only the name column is searched, with the wrapped term.
                            filtro += " AND (c.Nome LIKE @TermoPesquisa)";
                        }
                        break;
                    case eFiltroCliente.Endereco:
                        {
                            // Searches the Endereco and Bairro columns of Contatos itself, not the
                            // separate Endereco table.
                            filtro += @" AND (
                          (c.Endereco LIKE @TermoPesquisa)
                          OR (c.Bairro LIKE @TermoPesquisa))";
                        }
                        break;
                    case eFiltroCliente.Telefone:
                        {
                            // Only FonePrincipal and FoneCelular are searched; FoneRecados is not
                            // part of any branch.
                            filtro += @" AND (
                          (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros)
                          OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.FoneCelular, '-', ''), ' ', ''), '(', ''), ')', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros))";

                            objCommand.Parameters.AddWithValue("@TermoPesquisaSomenteNumeros", numerosPesquisaValida);
                        }
                        break;
                    case eFiltroCliente.CnpjOuCpf:
                        {
                            // Matches either the stored text as typed or the stripped digits, so
                            // both masked and unmasked entries are found.
                            filtro += @" AND (
                          (c.CnpjOuCpf LIKE @TermoPesquisa)
                          OR (CAST(REPLACE(REPLACE(REPLACE(REPLACE(c.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') AS VARCHAR(80)) LIKE @TermoPesquisaSomenteNumeros))";

                            objCommand.Parameters.AddWithValue("@TermoPesquisaSomenteNumeros", numerosPesquisaValida);
                        }
                        break;
                    case eFiltroCliente.Email:
                        {
                            // Email is compared with LIKE against the wrapped term, so any part of
                            // the address matches.
                            filtro += " AND (c.Email LIKE @TermoPesquisa)";
                        }
                        break;
                }


                // Added whenever a term exists, including branches whose SQL only uses the digit
                // parameter.
                objCommand.Parameters.AddWithValue("@TermoPesquisa", termoPesquisaTratado);
            }

            // A tag list filters independently of the search term; both can apply at once.
            if (!string.IsNullOrEmpty(tagFiltro))
            {
                // Keeps a contact that has at least one of the listed tag codes; the code list is
                // spliced into the SQL text rather than bound, which is why it first passes
                // through SanitizarListaCodigos.
                filtro += @" AND EXISTS (
                  SELECT 1 FROM ContatoTag ct
                  JOIN Tag t ON t.Codigo = ct.CodigoTag
                  WHERE ct.CodigoContato = c.Codigo
                    AND t.Codigo IN (" + SanitizarListaCodigos(tagFiltro) + "))";
            }

            // An empty string comes back when exibirExcluidos is true and neither a term nor tags
            // are given, leaving the WHERE with only the Tipo test.
            return filtro;
        }

        /// <summary>
        /// Lista clientes para o módulo de cadastro de clientes (pdv/Cliente.aspx)
        /// </summary>
        /// <param name="exibirExcluidos">Indicar exibir apenas registros não excluídos</param>
        /// <param name="termoPesquisa"></param>
        /// <param name="limit"></param>
        /// <param name="filtroCliente"></param>
        /// <returns></returns>
        public DataTable ListarClientes(bool exibirExcluidos = false, string termoPesquisa = null,
            int? limit = null, bool incluirTags = false, string tagFiltro = "",
            eFiltroCliente filtroCliente = eFiltroCliente.BuscaPadrao)
        {
            DataTable tabela = new DataTable();
            try
            {
                // Cleared first because PrepararFiltrosListarClientes adds its parameters straight
                // onto this command.
                objCommand.Parameters.Clear();

                // Only a search term or a tag list counts as a filter; exibirExcluidos does not,
                // so a limited listing that includes deleted rows still takes the FIRST path.
                bool temFiltro = !string.IsNullOrEmpty(termoPesquisa) || !string.IsNullOrEmpty(tagFiltro);
                string filtrosSql = PrepararFiltrosListarClientes(exibirExcluidos, termoPesquisa, tagFiltro, filtroCliente);
                
                // Sem filtros: ordena pelo mais recente para o LIMIT pegar os mais relevantes (não os primeiros inseridos)
                // Com filtros: ordena por nome alfabeticamente para fácil localização na busca
                string orderBy = temFiltro ? "ORDER BY tc.Nome ASC" : "ORDER BY DataOrdenacao DESC";
                // LIST(DISTINCT t.Descricao, ', ') joins each contact's distinct tag descriptions
                // into one comma-separated string, and is NULL for a contact without tags.
                string tagsSelect = incluirTags
                    ? @",
  (SELECT LIST(DISTINCT t.Descricao, ', ')
     FROM ContatoTag ct
     JOIN Tag t ON t.Codigo = ct.CodigoTag
    WHERE ct.CodigoContato = tc.Codigo) AS Tags"
                    : string.Empty;

                // FIRST N deve estar dentro do CTE sem filtro — garante que o LIMIT pega os registros certos antes do JOIN detalhado
                string firstClause = !temFiltro && limit.HasValue
                    ? $"WITH ContatosOrdenados AS (\r\n  SELECT FIRST {limit.Value}\r\n    c.Codigo,\r\n    COUNT(p.Codigo)       AS QtdPedidos,\r\n    MAX(p.DataFechamento) AS DataUltimoPedido,\r\n    " +
                      "CASE\r\n      WHEN MAX(p.DataFechamento) > CAST(c.DataInsert AS TIMESTAMP)\r\n      THEN MAX(p.DataFechamento)\r\n      ELSE CAST(c.DataInsert AS TIMESTAMP)\r\n    END AS DataOrdenacao" +
                      $"\r\n  FROM Contatos c\r\n  LEFT JOIN Pedidos p ON p.CodigoContatoCliente = c.Codigo AND p.DataDelete IS NULL\r\n  WHERE c.Tipo = 'CF'\r\n    {filtrosSql}\r\n  GROUP BY c.Codigo, c.DataInsert\r\n  ORDER BY DataOrdenacao DESC\r\n)," +
                      "\r\nTotalContatos AS ("
                    : "WITH TotalContatos AS (";

                // This and the next three choices use the same test as firstClause: with no filter
                // and a limit, ContatosOrdenados picks the first limit 'CF' contacts, grouped with
                // their non-deleted orders and ordered by DataOrdenacao, the later of the last
                // DataFechamento and DataInsert, and TotalContatos only joins to that set;
                // otherwise TotalContatos reads all matching contacts itself.
                string joinOrdenados = !temFiltro && limit.HasValue
                    ? "\n  INNER JOIN ContatosOrdenados co ON co.Codigo = c.Codigo"
                    : "";

                // In the limited path the filters already ran inside ContatosOrdenados, so no
                // WHERE is needed; in the other path Tipo and the filter fragment apply here
                // against alias c.
                string whereMain = !temFiltro && limit.HasValue
                    ? ""
                    : $"  WHERE c.Tipo = 'CF'\n    {filtrosSql}";

                // The limited path reuses the counts computed in ContatosOrdenados; the other path
                // runs two correlated subqueries per row, counting non-deleted orders and taking
                // the latest non-null DataFechamento.
                string subqueriesForaCte = !temFiltro && limit.HasValue
                    ? "    co.QtdPedidos,\r\n    co.DataUltimoPedido,\r\n    co.DataOrdenacao"
                    : @"    (SELECT COUNT(p2.Codigo)
       FROM Pedidos p2
      WHERE p2.CodigoContatoCliente = c.Codigo
        AND p2.DataDelete IS NULL)         AS QtdPedidos,
    (SELECT MAX(p2.DataFechamento)
       FROM Pedidos p2
      WHERE p2.CodigoContatoCliente = c.Codigo
        AND p2.DataDelete IS NULL
        AND p2.DataFechamento IS NOT NULL) AS DataUltimoPedido";

                // In the unlimited path DataOrdenacao is computed here with the same rule as in
                // ContatosOrdenados: a contact without orders has a NULL DataUltimoPedido, the
                // comparison is not true, and DataInsert is used.
                string outerSelect = !temFiltro && limit.HasValue
                    ? tagsSelect
                    : ",\n  CASE\r\n      WHEN tc.DataUltimoPedido > CAST(tc.DataInsert AS TIMESTAMP)\r\n      THEN tc.DataUltimoPedido\r\n      ELSE CAST(tc.DataInsert AS TIMESTAMP)\r\n    END AS DataOrdenacao" + tagsSelect;

                // Address columns prefer the joined Endereco row and fall back to the Contatos
                // columns through COALESCE; the join admits addresses with Principal = 1 or NULL,
                // each producing its own row, so the limited path counts contacts while the table
                // can hold more than limit rows, and with a filter present the limit is not
                // applied at all.
                objCommand.CommandText = firstClause + $@"
  SELECT
    c.Codigo,
    c.Nome,
    c.FonePrincipal,
    c.FoneCelular,
    c.FoneRecados,
    c.Email,
    COALESCE(e.Logradouro,      c.Endereco)       AS Endereco,
    COALESCE(e.Numero,          c.Numero)          AS Numero,
    COALESCE(e.Bairro,          c.Bairro)          AS Bairro,
    COALESCE(e.Cidade,          c.Cidade)          AS Cidade,
    COALESCE(e.Uf,              c.Uf)              AS Uf,
    COALESCE(e.Cep,             c.Cep)             AS Cep,
    COALESCE(e.Complemento,     c.Complemento)     AS Complemento,
    COALESCE(e.Referencia,      c.Referencia)      AS Referencia,
    COALESCE(e.CodigoMunicipio, c.CodigoMunicipio) AS CodigoMunicipio,
    e.CodigoPais,
    c.CnpjOuCpf,
    c.RgOuIe,
    c.CodigoTaxaEntrega,
    c.DataNascimento,
    EXTRACT(MONTH FROM c.DataNascimento) AS AniversarioMes,
    EXTRACT(DAY   FROM c.DataNascimento) AS AniversarioDia,
    c.LimiteCreditoContaCorrente,
    c.BloquearVendaAposLimite,
    c.SaldoAtualContaCorrente,
    c.ComissaoColaborador,
    c.CodigoClienteOrigem,
    c.Sexo,
    c.DataInsert,
    c.Lat,
    c.Lon,
    c.DataDelete,
    c.CodigoTipoDocumentoDestinatario,
    c.IcmsDesonDiminuiValorNF,
    cl.Descricao                        AS DescricaoClienteOrigem,
{subqueriesForaCte}
  FROM Contatos c{joinOrdenados}
  LEFT JOIN ClienteOrigem cl ON cl.Codigo = c.CodigoClienteOrigem
  LEFT JOIN Endereco e
         ON e.CodigoContato = c.Codigo
        AND e.DataDelete IS NULL
        AND (e.Principal = 1 OR e.Principal IS NULL)
  {whereMain}
)
SELECT tc.*{outerSelect}
FROM TotalContatos tc
{orderBy}";

                // The filter parameters added earlier stay on the command, and each appears once
                // in the final SQL text.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            return tabela;
        }

        private string PrepararFiltrosListarClientes02(bool exibirExcluidos, string termoPesquisa, string tagFiltro, eFiltroCliente filtroCliente)
        {
            // Conditions are collected here and joined once at the end by
            // ConcatenacaoExtensions.Concatenar.
            List<string> listaFiltrosCondicao = new List<string>();
            string condicao = "";

            if (!exibirExcluidos)
            {
                // Every condition in this builder refers to the VisaoContatos columns through
                // alias vc, not to the Contatos table.
                listaFiltrosCondicao.Add(" and vc.DataDelete is null");
            }

            if (!string.IsNullOrEmpty(termoPesquisa))
            {
                // Same wrapping and three-character rule as in PrepararFiltrosListarClientes.
                string termoPesquisaTratado = "%" + termoPesquisa + "%";

                string numerosPesquisa = StringExtensions.ExtrairNumerosStringPesquisa(termoPesquisaTratado);
                string numerosPesquisaValida = numerosPesquisa.Length >= 3 ? "%" + numerosPesquisa + "%" : "%NULL%";

                switch (filtroCliente)
                {
                    case eFiltroCliente.BuscaPadrao:
                        {
                            // Unlike the first builder, these tests run on vc columns, whose
                            // Endereco, Bairro and other address fields are already COALESCEd from
                            // the principal Endereco row, so address searches here match that
                            // row's Logradouro and Bairro when it exists and the Contatos columns
                            // otherwise.
                            condicao = $@" and
                            (
                                vc.Nome like @TermoPesquisa or
                                (cast(replace(replace(replace(replace(vc.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros) or 
                                (cast(replace(replace(replace(replace(vc.FoneCelular,   '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros) or 
                                vc.Endereco like @TermoPesquisa or
                                vc.Bairro like @TermoPesquisa or
                                (cast(replace(replace(replace(replace(vc.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') as varchar(80)) like @TermoPesquisaSomenteNumeros)
                            )";

                            objCommand.Parameters.AddWithValue("@TermoPesquisaSomenteNumeros", numerosPesquisaValida);
                            
                        }
                        break;
                    case eFiltroCliente.Nome:
                        {
                            condicao = $" and vc.Nome like @TermoPesquisa";
                        }
                        break;
                    case eFiltroCliente.Endereco:
                        {
                            condicao = $@" and 
                            (
                                vc.Endereco like @TermoPesquisa or
                                vc.Bairro like @TermoPesquisa
                            )";
                        }
                        break;
                    case eFiltroCliente.Telefone:
                        {
                            condicao = $@" and
                            (
                                (cast(replace(replace(replace(replace(vc.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros) or
                                (cast(replace(replace(replace(replace(vc.FoneCelular, '-', ''), ' ', ''), '(', ''), ')', '') as varchar(80)) like @TermoPesquisaSomenteNumeros)
                            )";

                            objCommand.Parameters.AddWithValue("@TermoPesquisaSomenteNumeros", numerosPesquisaValida);
                        }
                        break;
                    case eFiltroCliente.CnpjOuCpf:
                        {
                            condicao = $@" and
                            (
                                vc.CnpjOuCpf like @TermoPesquisa or
                                (cast(replace(replace(replace(replace(vc.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') as varchar(80)) like @TermoPesquisaSomenteNumeros)
                            )";

                            objCommand.Parameters.AddWithValue("@TermoPesquisaSomenteNumeros", numerosPesquisaValida);
                        }
                        break;
                    case eFiltroCliente.Email:
                        {
                            condicao = $" and vc.Email like @TermoPesquisa";
                        }
                        break;
                }

                // condicao holds the branch's text; a filtroCliente value outside the listed cases
                // leaves it at "" and an empty entry is added.
                listaFiltrosCondicao.Add(condicao);
                // Added for every branch once a term exists, including those that only use the
                // digit parameter.
                objCommand.Parameters.AddWithValue("@TermoPesquisa", termoPesquisaTratado);                
            }

            if (!string.IsNullOrEmpty(tagFiltro))
            {
                // Same at-least-one-tag test as the first builder, correlated on vc.Codigo, with
                // the code list passed through SanitizarListaCodigos because it is spliced into
                // the text.
                condicao = $@" and exists
                (
                    select 1
                    from ContatoTag ct
                    inner join Tag t on t.Codigo = ct.CodigoTag
                    where
                        ct.CodigoContato = vc.Codigo and
                        t.Codigo in ({SanitizarListaCodigos(tagFiltro)})
                )";

                listaFiltrosCondicao.Add(condicao);
            }

            // Each entry already starts with " and", so the joined text can follow vc.Tipo = 'CF'
            // directly in ListarClientes02.
            return ConcatenacaoExtensions.Concatenar(listaFiltrosCondicao, " ", true);
        }

        /// <summary>
        /// Lista clientes para o módulo de cadastro de clientes (pdv/Cliente.aspx)
        /// </summary>
        /// <param name="exibirExcluidos">Indicar exibir apenas registros não excluídos</param>
        /// <param name="termoPesquisa"></param>
        /// <param name="limit"></param>
        /// <param name="filtroCliente"></param>
        /// <returns></returns>
        public DataTable ListarClientes02(bool exibirExcluidos = false, string termoPesquisa = null,
            int? limit = null, bool incluirTags = false, string tagFiltro = "",
            eFiltroCliente filtroCliente = eFiltroCliente.BuscaPadrao)
        {
            DataTable tabela = new DataTable();
            try
            {
                // Cleared before the builder runs because it adds its parameters directly to this
                // command.
                objCommand.Parameters.Clear();
                
                // Same rule as in ListarClientes: exibirExcluidos alone does not count as a
                // filter.
                bool temFiltro = !string.IsNullOrEmpty(termoPesquisa) ||
                                 !string.IsNullOrEmpty(tagFiltro);

                string filtrosSql = PrepararFiltrosListarClientes02(exibirExcluidos, termoPesquisa, tagFiltro, filtroCliente);

                // FIRST is placed in the final SELECT, which Firebird applies after WHERE and
                // ORDER BY, so the limit keeps the top rows by DataOrdenacao; it is left empty
                // whenever a filter is present.
                string first = "";
                //limitar resultados quando não tem filtros de pesquisa
                if (!temFiltro && limit.HasValue)
                {
                    // Exibir apenas os primeiros X clientes
                    first = $"first {limit.Value}";
                }

                // All three tag pieces stay empty unless incluirTags is set, so the query then has
                // no TagContatos CTE and no Tags column.
                string tagsSelect = "";
                string tagsFrom = "";
                string tagsSelectCampo = "";
                if (incluirTags)
                {
                    // TagContatos groups tags per contact across all contacts; it is appended
                    // after VisaoContatos as a second CTE, which is why it begins with a comma.
                    tagsSelect = @",
                        TagContatos as
                        (
                            select
                                ct.CODIGOCONTATO,
                                list(distinct t.Descricao, ', ') as Tags
                            from ContatoTag ct
                            inner join Tag t on t.Codigo = ct.CodigoTag
                            group by
                                ct.CODIGOCONTATO
                        )";

                    // Left join keeps contacts without tags, whose Tags value is then NULL; alias
                    // tc here names TagContatos.
                    tagsFrom = "left join TagContatos tc on tc.CODIGOCONTATO = vc.CODIGO";
                    tagsSelectCampo = ", tc.Tags";
                }

                //particularmente estou achando mais fácil trabalhar direto com sql
                //e sem o ORM

                //ordenar por nome quando tem pesquisa, se não ordenar por dataOrdenação
                //não precisa na verdade mas é melhor para evitar confusão quando abrir a tela
                string orderBy = temFiltro ? "vc.Nome asc" : "vc.DataOrdenacao desc";

                //tabela base com join necessário para todo select inicial
                string selectVisaoContatoBase =
                    $@"
                    with VisaoContatos as
                    (
                      select
                        c.Codigo,
                        c.Tipo,
                        c.Nome,
                        c.FonePrincipal,
                        c.FoneCelular,
                        c.FoneRecados,
                        c.Email,
                        coalesce(e.Logradouro, c.Endereco) as Endereco,
                        coalesce(e.Numero, c.Numero) as Numero,
                        coalesce(e.Bairro, c.Bairro) as Bairro,
                        coalesce(e.Cidade, c.Cidade) as Cidade,
                        coalesce(e.Uf, c.Uf) as Uf,
                        coalesce(e.Cep, c.Cep) as Cep,
                        coalesce(e.Complemento, c.Complemento) as Complemento,
                        coalesce(e.Referencia, c.Referencia) as Referencia,
                        coalesce(e.CodigoMunicipio, c.CodigoMunicipio) as CodigoMunicipio,
                        e.CodigoPais,
                        c.CnpjOuCpf,
                        c.RgOuIe,
                        c.CodigoTaxaEntrega,
                        c.DataNascimento,
                        extract(month from c.DataNascimento) as AniversarioMes,
                        extract(day from c.DataNascimento) as AniversarioDia,
                        c.LimiteCreditoContaCorrente,
                        c.BloquearVendaAposLimite,
                        c.SaldoAtualContaCorrente,
                        c.ComissaoColaborador,
                        c.CodigoClienteOrigem,
                        c.Sexo,
                        c.DataInsert,
                        c.Lat,
                        c.Lon,
                        c.DataDelete,
                        c.CodigoTipoDocumentoDestinatario,
                        c.IcmsDesonDiminuiValorNF,
                        cl.Descricao as DescricaoClienteOrigem,
                        crm.QUANTIDADETOTALPEDIDO as QtdPedidos,
                        crm.ULTIMOPEDIDOEM as DataUltimoPedido,
                        coalesce(crm.ULTIMOPEDIDOEM, crm.ULTIMAMENSAGEMEM, cast(c.DataInsert as timestamp)) as DataOrdenacao
                      from Contatos c
                      left join CRMCLIENTE crm on crm.CODIGO = c.CODIGO
                      left join ClienteOrigem cl on cl.Codigo = c.CodigoClienteOrigem
                      left join Endereco e on e.CodigoContato = c.Codigo and e.DataDelete is null and (e.Principal = 1 or e.Principal is null)
                    )";
                
                // VisaoContatos has no WHERE of its own, so Tipo and the filters apply only in
                // this final select; order count and last order come from CRMCLIENTE joined on the
                // same Codigo rather than from Pedidos, and DataOrdenacao is the first non-null of
                // ULTIMOPEDIDOEM, ULTIMAMENSAGEMEM and DataInsert.
                objCommand.CommandText = selectVisaoContatoBase + tagsSelect +
                    $@"
                    select {first}
                        vc.Codigo,
                        vc.Nome,
                        vc.FonePrincipal,
                        vc.FoneCelular,
                        vc.FoneRecados,
                        vc.Email,
                        vc.Endereco,
                        vc.Numero,
                        vc.Bairro,
                        vc.Cidade,
                        vc.Uf,
                        vc.Cep,
                        vc.Complemento,
                        vc.Referencia,
                        vc.CodigoMunicipio,
                        vc.CodigoPais,
                        vc.CnpjOuCpf,
                        vc.RgOuIe,
                        vc.CodigoTaxaEntrega,
                        vc.DataNascimento,
                        vc.AniversarioMes,
                        vc.AniversarioDia,
                        vc.LimiteCreditoContaCorrente,
                        vc.BloquearVendaAposLimite,
                        vc.SaldoAtualContaCorrente,
                        vc.ComissaoColaborador,
                        vc.CodigoClienteOrigem,
                        vc.Sexo,
                        vc.DataInsert,
                        vc.Lat,
                        vc.Lon,
                        vc.DataDelete,
                        vc.CodigoTipoDocumentoDestinatario,
                        vc.IcmsDesonDiminuiValorNF,
                        vc.DescricaoClienteOrigem,
                        vc.QtdPedidos,
                        vc.DataUltimoPedido,
                        vc.DataOrdenacao
                        {tagsSelectCampo}
                    from VisaoContatos vc
                    {tagsFrom}
                    where
                        vc.Tipo = 'CF'
                        {filtrosSql}
                    order by
                        {orderBy}";

               

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception)
            {
                // throw; rethrows the original exception unchanged, unlike the other methods,
                // which wrap it in a new Exception.
                throw;
            }

            return tabela;
        }

        /// <summary>
        /// Retorna total de clientes cadastrados
        /// </summary>
        /// <param name="exibirExcluidos">Indicar exibir apenas registros não excluídos</param>
        /// <returns></returns>
        public int RetornaTotalClientes(bool exibirExcluidos = false)
        {
            try
            {
                objCommand.Parameters.Clear();

                // Counts only 'CF' rows; with exibirExcluidos true soft-deleted rows are counted
                // too.
                objCommand.CommandText = "SELECT COUNT(*) FROM Contatos WHERE Tipo = 'CF'" + (!exibirExcluidos ? " AND DataDelete IS NULL" : "");

                objConn.Open();
                // The count is computed before finally runs, so the connection is closed after the
                // value is ready.
                return Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        /// <summary>
        /// Busca clientes ativos cujo CNPJ/CPF corresponda ao informado
        /// </summary>
        /// <param name="cnpjCpf">com máscara</param>
        /// <param name="codigoDesconsiderar">Código do cliente a desconsiderar na busca</param>
        /// <returns>DataTable com os registros que possuem o mesmo CNPJ/CPF</returns>
        public DataTable BuscarClientesPorCnpjCpf(string cnpjCpf, int codigoDesconsiderar = 0)
        {
            // Returned as is when no digits are found, so callers can get a table with no columns
            // at all and should check Rows.Count rather than columns.
            DataTable tabela = new DataTable();
            try
            {
                // A null input becomes "" before trimming; when the helper returns an empty string
                // no query runs.
                string digitos = CnpjExtensions.RetornarCnpjCpfSemMascara((cnpjCpf ?? "").Trim());
                if (string.IsNullOrEmpty(digitos))
                {
                    return tabela;
                }

                objCommand.Parameters.Clear();
                // The trimmed text as typed serves the exact comparison and the helper's output
                // the stripped one, so a stored value matches if it equals either; e.g. stored
                // "123.456-7" matches when the helper returns "1234567".
                objCommand.Parameters.AddWithValue("@CnpjCpf", cnpjCpf.Trim());
                objCommand.Parameters.AddWithValue("@CnpjCpfDigitos", digitos);
                // Excludes the contact being edited; with the default 0 only a row whose key is 0
                // is left out.
                objCommand.Parameters.AddWithValue("@CodigoDesconsiderar", codigoDesconsiderar);

                // Compara tanto o valor exato digitado quanto a versão normalizada (somente dígitos)
                // para cobrir cadastros com máscara e sem máscara
                objCommand.CommandText =
                    @"SELECT Contatos.Codigo
                    FROM Contatos
                    WHERE Contatos.Tipo = 'CF'
                        AND Contatos.DataDelete IS NULL
                        AND Contatos.Codigo <> @CodigoDesconsiderar
                        AND (
                        Contatos.CnpjOuCpf = @CnpjCpf
                        OR REPLACE(REPLACE(REPLACE(REPLACE(Contatos.CnpjOuCpf, '-', ''), ' ', ''), '/', ''), '.', '') = @CnpjCpfDigitos
                        )";

                // The SELECT returns only Codigo values, one row per other active 'CF' contact
                // with the same document.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception err)
            {
                throw new Exception(err.Message, err);
            }

            return tabela;
        }

        /// <summary>
        /// Busca clientes ativos cujo telefone principal corresponda ao informado
        /// </summary>
        /// <param name="telefone">com máscara</param>
        /// <param name="codigoDesconsiderar">Código do cliente a desconsiderar na busca</param>
        /// <returns>DataTable com os registros que possuem o mesmo telefone principal</returns>
        public DataTable BuscarClientesPorTelefonePrincipal(string telefone, int codigoDesconsiderar = 0)
        {
            DataTable tabela = new DataTable();
            try
            {
                // A null phone becomes ""; when no digits come back the empty table is returned
                // without querying.
                string digitos = StringExtensions.ExtrairNumerosStringPesquisa(telefone ?? "");
                if (string.IsNullOrEmpty(digitos))
                {
                    return tabela;
                }

                objCommand.Parameters.Clear();
                // Only the stripped comparison is used: the stored FonePrincipal loses '-', spaces
                // and parentheses and must equal the digits exactly, so stored "(12) 3456-7890"
                // matches digits "1234567890", while a stored value with other characters such as
                // '.' or '+' does not.
                objCommand.Parameters.AddWithValue("@TelefoneDigitos", digitos);
                objCommand.Parameters.AddWithValue("@CodigoDesconsiderar", codigoDesconsiderar);

                // Compara a versão normalizada (somente dígitos) para cobrir cadastros com/sem máscara
                objCommand.CommandText =
                    @"SELECT Contatos.Codigo
FROM Contatos
WHERE Contatos.Tipo = 'CF'
  AND Contatos.DataDelete IS NULL
  AND Contatos.Codigo <> @CodigoDesconsiderar
  AND REPLACE(REPLACE(REPLACE(REPLACE(Contatos.FonePrincipal, '-', ''), ' ', ''), '(', ''), ')', '') = @TelefoneDigitos";

                // Returns only the Codigo of each other active 'CF' contact whose principal phone
                // matches.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception err)
            {
                throw new Exception(err.Message, err);
            }

            return tabela;
        }

        /// <summary>
        /// Busca clientes ativos cujo email corresponda ao informado
        /// </summary>
        /// <param name="email">email do cliente</param>
        /// <param name="codigoDesconsiderar">Código do cliente a desconsiderar na busca</param>
        /// <returns>DataTable com os registros que possuem o mesmo email</returns>
        public DataTable BuscarClientesPorEmail(string email, int codigoDesconsiderar = 0)
        {
            DataTable tabela = new DataTable();
            try
            {
                // Empty or whitespace-only input returns the empty table without querying.
                if (string.IsNullOrWhiteSpace(email))
                {
                    return tabela;
                }

                objCommand.Parameters.Clear();
                // The parameter is trimmed but the stored Email is not, so a stored address with
                // surrounding spaces does not match.
                objCommand.Parameters.AddWithValue("@Email", email.Trim());
                objCommand.Parameters.AddWithValue("@CodigoDesconsiderar", codigoDesconsiderar);

                // UPPER on both sides makes the comparison ignore letter case.
                objCommand.CommandText =
                    @"SELECT Contatos.Codigo
FROM Contatos
WHERE Contatos.Tipo = 'CF'
  AND Contatos.DataDelete IS NULL
  AND Contatos.Codigo <> @CodigoDesconsiderar
  AND UPPER(Contatos.Email) = UPPER(@Email)";

                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception err)
            {
                throw new Exception(err.Message, err);
            }

            return tabela;
        }

        /// <summary>
        /// Lista clientes com endereço principal cadastrado
        /// </summary>
        /// <param name="comGeoLocalizacao">Indicar para retornar cliente com lat e lon</param>
        /// <param name="codigoCliente">Indicar que retornar apenas do código</param>
        /// <param name="codigoEndereco">Indicar que retornar apênas o código do endereço (comGeoLocalizacao ignorado)</param>
        /// <returns></returns>
        public DataTable ListarEnderecosClientesGeoLocalizacao(bool comGeoLocalizacao, int? codigoCliente = null, int? codigoEndereco = null)
        {
            // Returns one row per contact address, with contact data and address fields merged,
            // ordered by contact key.
            DataTable tabela = new DataTable();
            try
            {
                // Normally only the Principal = 1 address joins; with codigoEndereco given the
                // Principal test is dropped so any address can be fetched by its code.
                string filtroPrincipal = "AND Endereco.Principal = 1";
                if (codigoEndereco != null)
                {
                    filtroPrincipal = "";
                }

                objCommand.Parameters.Clear();

                // Address fields, CodigoTaxaEntrega and Lat/Lon prefer the Endereco row and fall
                // back to Contatos; although the join is LEFT, the WHERE requires a non-empty
                // Endereco.Logradouro, so contacts without a matching address row are excluded.
                objCommand.CommandText = @"SELECT 
Endereco.Codigo AS CodigoEndereco, 
Contatos.Codigo AS CodigoContato, 
Nome, 
FonePrincipal, 
FoneCelular, 
FoneRecados, 
Email, 

COALESCE(Endereco.Logradouro, Contatos.Endereco) AS Endereco, 
COALESCE(Endereco.Numero, Contatos.Numero) AS Numero,
COALESCE(Endereco.Bairro, Contatos.Bairro) AS Bairro, 
COALESCE(Endereco.Cidade, Contatos.Cidade) AS Cidade, 
COALESCE(Endereco.Uf, Contatos.Uf) AS Uf, 
COALESCE(Endereco.Cep, Contatos.Cep) AS Cep, 
COALESCE(Endereco.Complemento, Contatos.Complemento) AS Complemento,
COALESCE(Endereco.Referencia, Contatos.Referencia) AS Referencia, 
COALESCE(Endereco.CodigoMunicipio, Contatos.CodigoMunicipio) AS CodigoMunicipio,
Endereco.codigoPais,

COALESCE(Endereco.CodigoTaxaEntrega, Contatos.CodigoTaxaEntrega) AS CodigoTaxaEntrega, 
COALESCE(Endereco.Lat, Contatos.Lat) AS Lat,
COALESCE(Endereco.Lon, Contatos.Lon) AS Lon,

CnpjOuCpf, 
RgOuIe, 

DataNascimento, 

LimiteCreditoContaCorrente, 
BloquearVendaAposLimite, 
SaldoAtualContaCorrente, 
ComissaoColaborador, 

CodigoClienteOrigem, 
Sexo, 
Contatos.DataInsert, 
CodigoTipoDocumentoDestinatario,
IcmsDesonDiminuiValorNF,

ClienteOrigem.Descricao AS DescricaoClienteOrigem

FROM Contatos " +
" LEFT JOIN ClienteOrigem ON ClienteOrigem.Codigo = Contatos.CodigoClienteOrigem " +
@" LEFT JOIN Endereco ON Endereco.CodigoContato = Contatos.Codigo " + filtroPrincipal + @" AND Endereco.DataDelete IS NULL " +
" WHERE (Contatos.DataDelete IS NULL) AND (Endereco.Logradouro <> '' AND Endereco.Logradouro IS NOT NULL) ";

                // One of the two coordinate conditions is appended on every call, including when
                // codigoEndereco is given; both test Endereco.Lat and Endereco.Lon, not the
                // coalesced values.
                if (comGeoLocalizacao)
                {
                    // Keeps addresses that have both coordinates, whatever their values.
                    objCommand.CommandText += "AND (Endereco.Lat IS NOT NULL) AND (Endereco.Lon IS NOT NULL)";
                }
                else
                {
                    // Keeps addresses missing Lat or Lon, or with Lat outside -33.7511 to 5.2722
                    // or Lon outside -73.9922 to -34.7931; e.g. Lat -10 with Lon -80 is kept
                    // because -80 is below -73.9922.
                    objCommand.CommandText += @"AND ((Endereco.Lat IS NULL OR Endereco.Lon IS NULL)
                                                     OR (Endereco.Lat < -33.7511 OR Endereco.Lat > 5.2722 
                                                     OR Endereco.Lon < -73.9922 OR Endereco.Lon > -34.7931))";
                }

                // The type is bound as a parameter here rather than written as a literal, unlike
                // the other 'CF' queries in this class.
                objCommand.CommandText += " AND Contatos.Tipo=@Tipo ";
                objCommand.Parameters.AddWithValue("@Tipo", "CF");

                // Narrows the result to one contact's addresses.
                if (codigoCliente != null)
                {
                    objCommand.CommandText += " AND Contatos.Codigo=@CodigoCliente ";
                    objCommand.Parameters.AddWithValue("@CodigoCliente", codigoCliente);
                }

                // Combined with the dropped Principal test above, this returns the one address
                // with that code, provided it passes the Logradouro and coordinate conditions.
                if (codigoEndereco != null)
                {
                    objCommand.CommandText += " AND Endereco.Codigo=@CodigoEndereco ";
                    objCommand.Parameters.AddWithValue("@CodigoEndereco", codigoEndereco);
                }

                objCommand.CommandText += " ORDER BY Contatos.Codigo";
                
                // As in the other listings, Fill opens and closes the connection itself.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(tabela);
            }
            catch (Exception Erro)
            {
                throw new Exception(Erro.Message, Erro);
            }
            return tabela;
        }
    }
}
