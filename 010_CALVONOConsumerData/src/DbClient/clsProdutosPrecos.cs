/*
 * Holds and stores one ProdutosPrecos row for a product: twelve decimal values in PCx/PVx pairs
 * for the suffixes F, P, M, G and T, matched on CodigoProduto. Pesquisar loads the row into the
 * properties, Inserir writes the properties as a new row, and Alterar overwrites the row with the
 * same CodigoProduto, all through the command and connection inherited from clsConexao. The
 * Possui* properties report which pairs hold a value. Each database method clears parameters
 * first, closes the connection in finally and rethrows failures as a plain Exception with the
 * original as InnerException.
 */
using FirebirdSql.Data.FirebirdClient;
using System;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsProdutosPrecos : clsConexao
    {
        public clsProdutosPrecos(String conexao) : base(conexao) { }
        /// <summary>
        /// Inserir stores this as the new row's CodigoProduto, and Alterar uses it as the only
        /// condition of its WHERE clause.
        /// </summary>
        public int CodigoProduto { get; set; }
        public string Observacao { get; set; }
        public decimal PCF { get; set; }
        public decimal PVF { get; set; }
        public decimal PCP { get; set; }
        public decimal PVP { get; set; }
        public decimal PCM { get; set; }
        public decimal PVM { get; set; }
        public decimal PCG { get; set; }
        public decimal PVG { get; set; }
        public decimal PCT { get; set; }
        public decimal PVT { get; set; }

        /// <summary>
        /// True when PCF + PVF is above zero, so one positive value is enough when the other is
        /// zero. For example, PCF 0 and PVF 4.50 give 4.50 &gt; 0 and true, while both at 0 give
        /// false. PossuiPP, PossuiPM, PossuiPG and PossuiPT apply the same sum test to their own
        /// pairs.
        /// </summary>
        public bool PossuiPF
        {
            get
            {
                if ((PCF + PVF) > 0)
                {
                    return true;
                }

                return false;
            }
        }
        public bool PossuiPP
        {
            get
            {
                if ((PCP + PVP) > 0)
                {
                    return true;
                }

                return false;
            }
        }
        public bool PossuiPM
        {
            get
            {
                if ((PCM + PVM) > 0)
                {
                    return true;
                }

                return false;
            }
        }
        public bool PossuiPG
        {
            get
            {
                if ((PCG + PVG) > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Like the other Possui* properties, this reads only the current property values, not the
        /// database, so it reflects the table only after Pesquisar has loaded a row.
        /// </summary>
        public bool PossuiPT
        {
            get
            {
                if ((PCT + PVT) > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Writes the current properties as a new row without first checking whether a row for
        /// CodigoProduto already exists.
        /// </summary>
        public void Inserir()
        {
            try
            {
                objCommand.CommandText = "INSERT INTO ProdutosPrecos " +
                                            "(CodigoProduto, Observacao, PCF, PVF, PCP, PVP, PCM, PVM, PCG, PVG, PCT, PVT) " +
                                            "VALUES " +
                                            "(@CodigoProduto, @Observacao, @PCF, @PVF, @PCP, @PVP, @PCM, @PVM, @PCG, @PVG, @PCT, @PVT)";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoProduto", FbDbType.Integer).Value = CodigoProduto;
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = Observacao;
                objCommand.Parameters.Add("@PCF", FbDbType.Decimal).Value = PCF;
                objCommand.Parameters.Add("@PVF", FbDbType.Decimal).Value = PVF;
                objCommand.Parameters.Add("@PCP", FbDbType.Decimal).Value = PCP;
                objCommand.Parameters.Add("@PVP", FbDbType.Decimal).Value = PVP;
                objCommand.Parameters.Add("@PCM", FbDbType.Decimal).Value = PCM;
                objCommand.Parameters.Add("@PVM", FbDbType.Decimal).Value = PVM;
                objCommand.Parameters.Add("@PCG", FbDbType.Decimal).Value = PCG;
                objCommand.Parameters.Add("@PVG", FbDbType.Decimal).Value = PVG;
                objCommand.Parameters.Add("@PCT", FbDbType.Decimal).Value = PCT;
                objCommand.Parameters.Add("@PVT", FbDbType.Decimal).Value = PVT;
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
        /// <summary>
        /// Overwrites Observacao and all ten price columns of the row whose CodigoProduto matches.
        /// If no row has that code, nothing changes and no error is raised, because Alterar does
        /// not fall back to Inserir.
        /// </summary>
        public void Alterar()
        {
            try
            {
                objCommand.CommandText = "UPDATE ProdutosPrecos SET " +
                                            "Observacao=@Observacao, PCF=@PCF, PVF=@PVF, PCP=@PCP, PVP=@PVP, " +
                                            "PCM=@PCM, PVM=@PVM, PCG=@PCG, PVG=@PVG, PCT=@PCT, PVT=@PVT " +
                                            "WHERE CodigoProduto=@CodigoProduto";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = Observacao;
                objCommand.Parameters.Add("@PCF", FbDbType.Decimal).Value = PCF;
                objCommand.Parameters.Add("@PVF", FbDbType.Decimal).Value = PVF;
                objCommand.Parameters.Add("@PCP", FbDbType.Decimal).Value = PCP;
                objCommand.Parameters.Add("@PVP", FbDbType.Decimal).Value = PVP;
                objCommand.Parameters.Add("@PCM", FbDbType.Decimal).Value = PCM;
                objCommand.Parameters.Add("@PVM", FbDbType.Decimal).Value = PVM;
                objCommand.Parameters.Add("@PCG", FbDbType.Decimal).Value = PCG;
                objCommand.Parameters.Add("@PVG", FbDbType.Decimal).Value = PVG;
                objCommand.Parameters.Add("@PCT", FbDbType.Decimal).Value = PCT;
                objCommand.Parameters.Add("@PVT", FbDbType.Decimal).Value = PVT;
                objCommand.Parameters.Add("@CodigoProduto", FbDbType.Integer).Value = CodigoProduto;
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
        /// <summary>
        /// Loads the row for codigoProduto into the properties and returns true, or returns false
        /// and leaves them unchanged when no row exists. Observacao uses ToString, so a NULL value
        /// becomes an empty string. A NULL price column makes Convert.ToDecimal throw
        /// InvalidCastException, which is rethrown.
        /// </summary>
        public bool Pesquisar(int codigoProduto)
        {
            var retorno = false;

            try
            {
                objCommand.CommandText = "SELECT * FROM ProdutosPrecos WHERE CodigoProduto=@CodigoProduto";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoProduto", FbDbType.Integer).Value = codigoProduto;
                objConn.Open();

                objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    CodigoProduto = Convert.ToInt32(objReader["CodigoProduto"]);
                    Observacao = objReader["Observacao"].ToString();
                    PCF = Convert.ToDecimal(objReader["PCF"]);
                    PVF = Convert.ToDecimal(objReader["PVF"]);
                    PCP = Convert.ToDecimal(objReader["PCP"]);
                    PVP = Convert.ToDecimal(objReader["PVP"]);
                    PCM = Convert.ToDecimal(objReader["PCM"]);
                    PVM = Convert.ToDecimal(objReader["PVM"]);
                    PCG = Convert.ToDecimal(objReader["PCG"]);
                    PVG = Convert.ToDecimal(objReader["PVG"]);
                    PCT = Convert.ToDecimal(objReader["PCT"]);
                    PVT = Convert.ToDecimal(objReader["PVT"]);
                    retorno = true;
                }
                // This line runs only on success, but the finally block still closes the
                // connection after an error.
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

    }
}
