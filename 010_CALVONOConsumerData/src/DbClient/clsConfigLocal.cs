/*
 * Stores printer and port settings in the Firebird table ConfigLocal, with machine rows keyed by
 * MaquinaID and kitchen rows keyed by CodigoCozinha, and loads them back into the object's
 * properties. The constructor fills in defaults. Callers then set or load properties and call
 * InserirLocal or InserirCozinha to upsert, a Pesquisar overload to read, or Excluir to delete
 * kitchen rows. Every method except Pesquisar(string) uses the objCommand, objConn and objReader
 * members of clsConexao, opening the connection just before execution and closing it in finally,
 * so calls on one instance must not overlap.
 */
using System;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsConfigLocal : clsConexao
    {
        #region Atributos
        /// <summary>
        /// Backing field for Porta, so that the setter can derive LocalOuRede on every assignment.
        /// </summary>
        private string porta = "";
        #endregion

        #region Propriedades
        /// <summary>
        /// Sets defaults for a fresh configuration: 48 columns, font size "P", Lucida Console,
        /// kitchen auto-print "S" and new coupon "N". MaquinaID and SomenteTexto stay null.
        /// </summary>
        public clsConfigLocal(string conexao) :
            base(conexao)
        {
            IP = "";
            Impressora = "";
            ColunasImpressao = 48;
            TamanhoFonte = "P";
            FecharAoImprimir = "N";
            // Assigning through the property rather than the field runs the setter, so LocalOuRede
            // starts as "L".
            Porta = "";
            AutoImprimirCozinha = "S";
            QuebraLinhaFinal = 0;
            Fonte = "Lucida Console";
            // Null marks a machine configuration rather than a kitchen one.
            CodigoCozinha = null;
            PortaBina = "";
            UsarNovoCupom = "N";
        }

        public string MaquinaID { get; set; }

        public string Impressora { get; set; }

        /// <summary>
        /// Setting the port also sets LocalOuRede. Exactly "ETHERNET" gives "R", and anything else,
        /// including "" or null, gives "L"; for example, "ethernet" yields "L" because the
        /// comparison is case-sensitive.
        /// </summary>
        public string Porta
        {
            get { return porta; }
            set { porta = value;

                if (porta == "ETHERNET")
                    LocalOuRede = "R";
                else
                    LocalOuRede = "L";
            }
        }

        public string IP { get; set; }

        public int ColunasImpressao { get; set; }

        public string TamanhoFonte { get; set; }

        public string FecharAoImprimir { get; set; }

        public string AutoImprimirCozinha { get; set; }

        public int QuebraLinhaFinal { get; set; }

        public string Fonte { get; set; }

        /// <summary>
        /// Nullable so a machine row (null) can be told apart from a kitchen row. Pesquisar(string)
        /// forces it to null, and Pesquisar(int) fills it from the row.
        /// </summary>
        public int? CodigoCozinha { get; set; }

        public string PortaBina { get; set; }

        /// <summary>
        /// Set only by the Porta setter and never written to ConfigLocal, so it is rebuilt whenever
        /// a Pesquisar overload assigns Porta.
        /// </summary>
        public string LocalOuRede { get; set; }

        public string UsarNovoCupom { get; set; }

        public string SomenteTexto { get; set; }

        /// <summary>
        /// True from 62 columns up: the default 48 gives false, while 62 or 80 give true.
        /// </summary>
        public bool IsImpressora80mm
        {
            get
            {
                if (ColunasImpressao >= 62) return true;
                return false;
            }
        }
        #endregion

        #region Métodos
        //Adicionar config local
        public void InserirLocal()
        {
            try
            {
                // A blank printer name is replaced by the placeholder before saving, and the
                // property keeps the new value. A null Impressora would throw here, and the catch
                // would wrap that error.
                if (Impressora.Trim() == "") Impressora = "Não utilizo";

                // UPDATE OR INSERT ... MATCHING (MaquinaID) updates rows with the same MaquinaID
                // or inserts a new one, so saving twice for one machine does not add a second row.
                // CodigoCozinha is written as NULL whatever the property holds.
                objCommand.CommandText = "UPDATE OR INSERT INTO ConfigLocal (MaquinaID, Impressora, " +
                                         "Porta, IP, ColunasImpressao, TamanhoFonte, FecharAoImprimir, " +
                                         "AutoImprimirCozinha, QuebraLinhaFinal, Fonte, " +
                                         "CodigoCozinha, PortaBina, UsarNovoCupom, SomenteTexto) VALUES (@MaquinaID, " +
                                         "@Impressora, @Porta, @IP, @ColunasImpressao, @TamanhoFonte, @FecharAoImprimir, " +
                                         "@AutoImprimirCozinha, @QuebraLinhaFinal, @Fonte, NULL, @PortaBina, @UsarNovoCupom, @SomenteTexto) MATCHING (MaquinaID)";

                // Removes parameters left on the shared command by an earlier call before binding
                // this statement's parameters.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@MaquinaID", FbDbType.VarChar).Value = MaquinaID;
                objCommand.Parameters.Add("@Impressora", FbDbType.VarChar).Value = Impressora;
                objCommand.Parameters.Add("@Porta", FbDbType.VarChar).Value = Porta;
                objCommand.Parameters.Add("@IP", FbDbType.VarChar).Value = IP;
                objCommand.Parameters.Add("@ColunasImpressao", FbDbType.Integer).Value = ColunasImpressao;
                objCommand.Parameters.Add("@TamanhoFonte", FbDbType.VarChar).Value = TamanhoFonte;
                objCommand.Parameters.Add("@FecharAoImprimir", FbDbType.VarChar).Value = FecharAoImprimir;
                objCommand.Parameters.Add("@AutoImprimirCozinha", FbDbType.VarChar).Value = AutoImprimirCozinha;
                objCommand.Parameters.Add("@QuebraLinhaFinal", FbDbType.Integer).Value = QuebraLinhaFinal;
                objCommand.Parameters.Add("@Fonte", FbDbType.VarChar).Value = Fonte;
                objCommand.Parameters.Add("@PortaBina", FbDbType.VarChar).Value = PortaBina;
                objCommand.Parameters.Add("@UsarNovoCupom", FbDbType.VarChar).Value = UsarNovoCupom;
                objCommand.Parameters.Add("@SomenteTexto", FbDbType.VarChar).Value = SomenteTexto;

                // The connection opens only after the command is fully prepared and is closed in
                // finally on both success and failure.
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                // Rethrows as a plain Exception with the same message, keeping the original as
                // InnerException.
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        //Adicionar config da cozinha
        public void InserirCozinha()
        {
            try
            {
                // For kitchens, a blank printer is stored as the "Mesma do caixa" placeholder
                // instead of the machine placeholder.
                if (Impressora.Trim() == "") Impressora = "Mesma do caixa";

                // Matches on CodigoCozinha instead of MaquinaID, so one MaquinaID can appear on
                // several kitchen rows. PortaBina is written as an empty string. UsarNovoCupom is
                // not in the column list, so an insert gets the column's default and an update
                // leaves it unchanged.
                objCommand.CommandText = "UPDATE OR INSERT INTO ConfigLocal (MaquinaID, Impressora, " +
                                         "Porta, IP, ColunasImpressao, TamanhoFonte, FecharAoImprimir, " +
                                         "AutoImprimirCozinha, QuebraLinhaFinal, Fonte, " +
                                         "CodigoCozinha, PortaBina, SomenteTexto) VALUES (@MaquinaID, " +
                                         "@Impressora, @Porta, @IP, @ColunasImpressao, @TamanhoFonte, @FecharAoImprimir, " +
                                         "@AutoImprimirCozinha, @QuebraLinhaFinal, @Fonte, @CodigoCozinha, '', @SomenteTexto) MATCHING (CodigoCozinha)";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@MaquinaID", FbDbType.VarChar).Value = MaquinaID;
                objCommand.Parameters.Add("@Impressora", FbDbType.VarChar).Value = Impressora;
                objCommand.Parameters.Add("@Porta", FbDbType.VarChar).Value = Porta;
                objCommand.Parameters.Add("@IP", FbDbType.VarChar).Value = IP;
                objCommand.Parameters.Add("@ColunasImpressao", FbDbType.Integer).Value = ColunasImpressao;
                objCommand.Parameters.Add("@TamanhoFonte", FbDbType.VarChar).Value = TamanhoFonte;
                objCommand.Parameters.Add("@FecharAoImprimir", FbDbType.VarChar).Value = FecharAoImprimir;
                objCommand.Parameters.Add("@AutoImprimirCozinha", FbDbType.VarChar).Value = AutoImprimirCozinha;
                objCommand.Parameters.Add("@QuebraLinhaFinal", FbDbType.Integer).Value = QuebraLinhaFinal;
                objCommand.Parameters.Add("@Fonte", FbDbType.VarChar).Value = Fonte;
                objCommand.Parameters.Add("@CodigoCozinha", FbDbType.Integer).Value = CodigoCozinha;
                objCommand.Parameters.Add("@SomenteTexto", FbDbType.VarChar).Value = SomenteTexto;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }

        //Pesquisar
        public bool Pesquisar(string maquinaID)
        {
            // Stays false when no row has this MaquinaID, and the properties then keep their
            // earlier values.
            var retorno = false;
            // Uses its own connection and command built from Conexao instead of the shared
            // members, so this lookup leaves the shared command's text and parameters untouched.
            var objLocalConn = new FbConnection(Conexao);
            try
            {
                var objLocalCommand = new FbCommand
                {
                    Connection = objLocalConn,
                    CommandText = "SELECT * FROM ConfigLocal WHERE MaquinaID=@MaquinaID"
                };
                objLocalCommand.Parameters.Clear();
                objLocalCommand.Parameters.Add("@MaquinaID", FbDbType.VarChar).Value = maquinaID;
                objLocalConn.Open();
                var objLocalReader = objLocalCommand.ExecuteReader();

                // Only the first matching row is read.
                if (objLocalReader.Read())
                {
                    MaquinaID = objLocalReader["MaquinaID"].ToString();
                    Impressora = objLocalReader["Impressora"].ToString();
                    // Assigned through the property, so LocalOuRede is recomputed from the stored
                    // port.
                    Porta = objLocalReader["Porta"].ToString();
                    IP = objLocalReader["IP"].ToString();
                    // A NULL in ColunasImpressao or QuebraLinhaFinal makes Convert.ToInt32 throw,
                    // while NULL text columns become "" through DBNull.ToString().
                    ColunasImpressao = Convert.ToInt32(objLocalReader["ColunasImpressao"]);
                    TamanhoFonte = objLocalReader["TamanhoFonte"].ToString();
                    FecharAoImprimir = objLocalReader["FecharAoImprimir"].ToString();
                    AutoImprimirCozinha = objLocalReader["AutoImprimirCozinha"].ToString();
                    QuebraLinhaFinal = Convert.ToInt32(objLocalReader["QuebraLinhaFinal"]);
                    Fonte = objLocalReader["Fonte"].ToString();
                    PortaBina = objLocalReader["PortaBina"].ToString();
                    UsarNovoCupom = objLocalReader["UsarNovoCupom"].ToString();
                    SomenteTexto = objLocalReader["SomenteTexto"].ToString();
                    // Machine rows carry no kitchen code, so this is cleared rather than read.
                    CodigoCozinha = null;
                    retorno = true;
                }

                // The reader is closed only on the success path; the connection is still closed in
                // finally.
                objLocalReader.Close();
            }
            catch
            {
                // Rethrows unchanged, keeping the original type and stack trace, unlike the
                // wrapping catches elsewhere in the class.
                throw;
            }
            finally
            {
                objLocalConn.Close();
            }

            return retorno;
        }

        /// <summary>
        /// Loads a kitchen configuration by its code through the shared command and reader.
        /// UsarNovoCupom is not read, so it keeps its previous value.
        /// </summary>
        public bool Pesquisar(int codigoCozinha)
        {
            var retorno = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM ConfigLocal WHERE CodigoCozinha=@CodigoCozinha";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCozinha", FbDbType.Integer).Value = codigoCozinha;
                objConn.Open();
                objReader = objCommand.ExecuteReader();

                if (objReader.Read())
                {
                    MaquinaID = objReader["MaquinaID"].ToString();
                    Impressora = objReader["Impressora"].ToString();
                    Porta = objReader["Porta"].ToString();
                    IP = objReader["IP"].ToString();
                    ColunasImpressao = Convert.ToInt32(objReader["ColunasImpressao"]);
                    TamanhoFonte = objReader["TamanhoFonte"].ToString();
                    FecharAoImprimir = objReader["FecharAoImprimir"].ToString();
                    AutoImprimirCozinha = objReader["AutoImprimirCozinha"].ToString();
                    QuebraLinhaFinal = Convert.ToInt32(objReader["QuebraLinhaFinal"]);
                    Fonte = objReader["Fonte"].ToString();
                    // Cannot be NULL here, since the WHERE clause matched it against a non-null
                    // int.
                    CodigoCozinha = Convert.ToInt32(objReader["CodigoCozinha"]);
                    SomenteTexto = objReader["SomenteTexto"].ToString();
                    // Kitchen rows are saved with an empty PortaBina, so it is reset rather than
                    // read.
                    PortaBina = "";
                    retorno = true;
                }
                objReader.Close();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }

            return retorno;
        }

        //Excluir
        public void Excluir(int codigoCozinha)
        {
            try
            {
                // Deletes every kitchen row with this code. Machine rows, whose CodigoCozinha is
                // NULL, never match, and no match raises no error.
                objCommand.CommandText = "DELETE FROM ConfigLocal WHERE CodigoCozinha=@CodigoCozinha";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoCozinha", FbDbType.VarChar).Value = codigoCozinha;

                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message, erro);
            }
            finally
            {
                objConn.Close();
            }
        }
        #endregion
    }
}
