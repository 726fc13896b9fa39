/*
 * Saves and loads one BalancaConfig row per MaquinaID, holding an active flag, a model, port
 * settings (port, baud, data bits, stop bits, parity) and a read interval and timeout.
 * InserirAtualizar writes the current properties as a single upsert. Pesquisar fills the
 * properties back from one machine's row, and RetornaTotalRegistros counts the rows of all
 * machines. Each call clears and rebinds the inherited command's parameters and opens the
 * inherited connection only for its one statement. Failures are rethrown as plain Exceptions with
 * the provider error as InnerException.
 */
using System;

using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsBalancaConfig : clsConexao
    {
        public clsBalancaConfig(string conexao) : base(conexao)
        {
            // IntegracaoAtiva starts at 0, so a fresh instance saves 0 unless the caller or
            // Pesquisar changes it.
            this.IntegracaoAtiva = 0;
        }

        #region Atributos

        public string MaquinaID { get; set; }
        public short IntegracaoAtiva { get; set; }
        public string Modelo { get; set; }
        public string Porta { get; set; }
        public int? Baud { get; set; }
        public short? Databits { get; set; }
        public string Stopbits { get; set; }
        public string Parity { get; set; }
        public int LeituraInterval { get; set; }
        public int LeituraTimeout { get; set; }
        #endregion Atributos

        #region Metodos
        /// <summary>
        /// MATCHING (MaquinaID) makes Firebird update the existing row for this MaquinaID when
        /// there is one and insert a row otherwise. Repeated saves for one machine therefore keep a
        /// single row, and all ten columns are overwritten with the current property values.
        /// </summary>
        public void InserirAtualizar()
        {
            try
            {
                objCommand.CommandText = "UPDATE OR INSERT INTO BalancaConfig (MaquinaID, IntegracaoAtiva, Modelo, Porta, Baud, Databits, Stopbits, Parity, LeituraInterval, LeituraTimeout) " +
                                         "VALUES (@MaquinaID, @IntegracaoAtiva, @Modelo, @Porta, @Baud, @Databits, @Stopbits, @Parity, @LeituraInterval, @LeituraTimeout) " +
                                         "MATCHING (MaquinaID)";

                objCommand.Parameters.Clear();

                // AddWithValue takes each parameter's type from the runtime type of its value
                // rather than from a declared FbDbType.
                objCommand.Parameters.AddWithValue("@MaquinaID", this.MaquinaID);
                objCommand.Parameters.AddWithValue("@IntegracaoAtiva", this.IntegracaoAtiva);
                objCommand.Parameters.AddWithValue("@Modelo", this.Modelo);
                objCommand.Parameters.AddWithValue("@Porta", this.Porta);
                objCommand.Parameters.AddWithValue("@Baud", this.Baud);
                objCommand.Parameters.AddWithValue("@Databits", this.Databits);
                objCommand.Parameters.AddWithValue("@Stopbits", this.Stopbits);
                objCommand.Parameters.AddWithValue("@Parity", this.Parity);
                objCommand.Parameters.AddWithValue("@LeituraInterval", this.LeituraInterval);
                objCommand.Parameters.AddWithValue("@LeituraTimeout", this.LeituraTimeout);

                this.objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                this.objConn.Close();
            }
        }

        /// <summary>
        /// Counts rows across all machines, not only one; the scalar is converted with
        /// Helper.ToInt32.
        /// </summary>
        public int RetornaTotalRegistros()
        {
            Int32 total = 0;

            try
            {

                this.objCommand.CommandText = "SELECT COUNT(*) FROM BalancaConfig";
                this.objCommand.Parameters.Clear();

                this.objConn.Open();
                total = CALVONO.Common.Helper.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                this.objConn.Close();
            }

            return total;
        }

        /// <summary>
        /// Copies the matching row into the properties and returns true. When no row has this
        /// maquinaID, it returns false and leaves every property, MaquinaID included, as it was.
        /// </summary>
        public bool Pesquisar(string maquinaID)
        {
            bool achou = false;

            try
            {

                this.objCommand.CommandText = "SELECT * FROM BalancaConfig WHERE MaquinaID=@MaquinaID";
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@MaquinaID", FbDbType.VarChar).Value = maquinaID;

                this.objConn.Open();

                this.objReader = this.objCommand.ExecuteReader();

                if (this.objReader.Read())
                {
                    this.MaquinaID = objReader["MaquinaID"].ToString();
                    this.IntegracaoAtiva = CALVONO.Common.Helper.ToInt16(objReader["IntegracaoAtiva"]);
                    // Modelo and Porta go through ToString, so a NULL column arrives as an empty
                    // string. Databits, Stopbits and Parity go through the Helper methods whose
                    // names end in OrNull.
                    this.Modelo = objReader["Modelo"].ToString();
                    this.Porta = objReader["Porta"].ToString();
                    this.Baud = CALVONO.Common.Helper.ToInt32(objReader["Baud"]);
                    this.Databits = CALVONO.Common.Helper.ToInt16OrNull(objReader["Databits"]);
                    this.Stopbits = CALVONO.Common.Helper.ToStringOrNull(objReader["Stopbits"]);
                    this.Parity = CALVONO.Common.Helper.ToStringOrNull(objReader["Parity"]);
                    this.LeituraInterval = CALVONO.Common.Helper.ToInt32(objReader["LeituraInterval"]);
                    this.LeituraTimeout = CALVONO.Common.Helper.ToInt32(objReader["LeituraTimeout"]);

                    achou = true;
                }

                this.objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                this.objConn.Close();
            }

            return achou;
        }
        #endregion Metodos
    }
}
