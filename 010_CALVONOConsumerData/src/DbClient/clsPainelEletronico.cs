/*
 * Keeps the PainelEletronico settings: the two colours, the number colour and the Complicacoes
 * text, held in this class's properties. Pesquisar reads only the first row returned into the
 * properties, while AlterarConfiguracao and Resetar update every row in the table because neither
 * statement has a WHERE clause.
 */
using System;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsPainelEletronico : clsConexao
    {
        public clsPainelEletronico(string conexao) : base(conexao)
        {
        }

        public string Cor1 { get; set; }

        public string Cor2 { get; set; }

        public string CorNumero { get; set; }

        public string Complicacoes { get; set; }

        public void Resetar()
        {
            try
            {
                objCommand.Parameters.Clear();
                // The reset writes fixed literal values, so the defaults live in this statement
                // and not in the properties, which keep their old values.
                objCommand.CommandText = @"UPDATE PainelEletronico SET Cor1='Black', Cor2='MidnightBlue', CorNumero='B', Complicacoes='' ";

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
        /// Returns false and leaves the properties unchanged when the table is empty. A DBNull
        /// column becomes an empty string through ToString.
        /// </summary>
        public bool Pesquisar()
        {
            bool vOk = false;
            try
            {
                objCommand.CommandText = @"SELECT * FROM PainelEletronico";
                objCommand.Parameters.Clear();
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    this.Cor1 = objReader["Cor1"].ToString();
                    this.Cor2 = objReader["Cor2"].ToString();
                    this.CorNumero = objReader["CorNumero"].ToString();
                    this.Complicacoes = objReader["Complicacoes"].ToString();
                    vOk = true;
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
            return vOk;
        }

        /// <summary>
        /// Saves whatever the four properties hold, so calling Pesquisar first keeps the fields
        /// that the caller does not change.
        /// </summary>
        public void AlterarConfiguracao()
        {
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Cor1", this.Cor1);
                objCommand.Parameters.AddWithValue("@Cor2", this.Cor2);
                objCommand.Parameters.AddWithValue("@CorNumero", this.CorNumero);
                objCommand.Parameters.AddWithValue("@Complicacoes", this.Complicacoes);
                objCommand.CommandText = @"UPDATE PainelEletronico SET Cor1=@Cor1, Cor2=@Cor2, CorNumero=@CorNumero, Complicacoes=@Complicacoes ";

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
    }
}
