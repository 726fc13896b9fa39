/*
 * Stores one BinaConfig row per MaquinaID, holding an active flag and a port. It follows the same
 * pattern as the other clsConexao subclasses here: upsert from the properties, count all rows, or
 * load one machine's row back into the properties. The inherited command's parameters are reset on
 * each call, and the inherited connection is opened for the statement and closed in finally.
 */
using System;

using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsBinaConfig : clsConexao
    {
        public clsBinaConfig(string conexao) : base(conexao)
        {
            // IntegracaoAtiva stays 0 until the caller or Pesquisar sets it.
            this.IntegracaoAtiva = 0;
        }

        #region Atributos

        public string MaquinaID { get; set; }
        public short IntegracaoAtiva { get; set; }
        public string Porta { get; set; }
        #endregion Atributos

        #region Metodos
        /// <summary>
        /// UPDATE OR INSERT with MATCHING (MaquinaID) overwrites IntegracaoAtiva and Porta for a
        /// known machine or adds a row for a new one. Calling it twice with the same MaquinaID
        /// still leaves one row.
        /// </summary>
        public void InserirAtualizar()
        {
            try
            {
                objCommand.CommandText = "UPDATE OR INSERT INTO BinaConfig (MaquinaID, IntegracaoAtiva, Porta) " +
                                         "VALUES (@MaquinaID, @IntegracaoAtiva, @Porta) " +
                                         "MATCHING (MaquinaID)";

                objCommand.Parameters.Clear();

                objCommand.Parameters.AddWithValue("@MaquinaID", this.MaquinaID);
                objCommand.Parameters.AddWithValue("@IntegracaoAtiva", this.IntegracaoAtiva);
                objCommand.Parameters.AddWithValue("@Porta", this.Porta);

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
        /// Returns the row count of the whole table; for example, it returns 3 after three
        /// different MaquinaID values have been saved.
        /// </summary>
        public int RetornaTotalRegistros()
        {
            Int32 total = 0;

            try
            {

                this.objCommand.CommandText = "SELECT COUNT(*) FROM BinaConfig";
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
        /// Fills the properties from the row for maquinaID and returns true. If no such row exists,
        /// it returns false and changes nothing. A NULL Porta is read as an empty string through
        /// ToString.
        /// </summary>
        public bool Pesquisar(string maquinaID)
        {
            bool achou = false;

            try
            {

                this.objCommand.CommandText = "SELECT * FROM BinaConfig WHERE MaquinaID=@MaquinaID";
                this.objCommand.Parameters.Clear();
                this.objCommand.Parameters.Add("@MaquinaID", FbDbType.VarChar).Value = maquinaID;

                this.objConn.Open();

                this.objReader = this.objCommand.ExecuteReader();

                if (this.objReader.Read())
                {
                    this.MaquinaID = objReader["MaquinaID"].ToString();
                    this.IntegracaoAtiva = CALVONO.Common.Helper.ToInt16(objReader["IntegracaoAtiva"]);
                    this.Porta = objReader["Porta"].ToString();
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
