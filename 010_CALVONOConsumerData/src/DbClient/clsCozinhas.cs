/*
 * Reads and writes kitchen rows in the Firebird Cozinhas table through the command, reader,
 * adapter and connection inherited from clsConexao. It also lists kitchens joined with their
 * ConfigLocal print settings. The properties act as a one-record buffer: Pesquisar fills them,
 * Inserir and Alterar send them, and Inserir writes back the code the database generated. Each
 * method clears and reuses the one shared command, so calls on an instance must run one after
 * another. The single-row methods open the connection themselves and close it in finally, while
 * the list methods leave opening and closing to the adapter's Fill.
 */
using System;
using System.Data;
using Consumer.Common.Versoes;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsCozinhas : clsConexao
    {
        /// <summary>
        /// Shown in the printer column for kitchens with no ConfigLocal row, because the left join
        /// then returns a null printer. It is spliced into the list queries as a literal between
        /// single quotes, so any new value must not contain a quote.
        /// </summary>
        public static string SomenteMonitorDesc = "* Somente Monitor *";

        public clsCozinhas(string conexao)
            : base(conexao)
        {
        }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Impressora { get; set; }
        public string Porta { get; set; }
        public string IP { get; set; }

        public void Inserir()
        {
            try
            {
                // RETURNING makes ExecuteScalar yield the code the database assigned. Storing it
                // in Codigo lets the same object be passed straight to Alterar afterwards.
                objCommand.CommandText = "INSERT INTO Cozinhas (Descricao, Impressora, Porta, IP) VALUES (@Descricao, @Impressora, @Porta, @IP) RETURNING Codigo";
                // objCommand is shared by every method of the instance, so the parameters left by
                // the previous call must be removed before new ones are added.
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Impressora", FbDbType.VarChar).Value = Impressora;
                objCommand.Parameters.Add("@Porta", FbDbType.VarChar).Value = Porta;
                objCommand.Parameters.Add("@IP", FbDbType.VarChar).Value = IP;

                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }

        }

        public void Alterar()
        {
            try
            {
                // Codigo only selects the row and is never itself changed. If no row has that
                // code, nothing is updated and no error is raised.
                objCommand.CommandText = "UPDATE Cozinhas SET Descricao=@Descricao, Impressora=@Impressora, Porta=@Porta, IP=@IP WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Impressora", FbDbType.VarChar).Value = Impressora;
                objCommand.Parameters.Add("@Porta", FbDbType.VarChar).Value = Porta;
                objCommand.Parameters.Add("@IP", FbDbType.VarChar).Value = IP;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }
        }


        public bool Pesquisar(int codigo)
        {
            var encontrado = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM Cozinhas WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // With no match, false is returned and the properties keep whatever they held
                // before. Null text columns become empty strings, because DBNull.ToString gives
                // "".
                if (objReader.Read())
                {
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    Impressora = objReader["Impressora"].ToString();
                    Porta = objReader["Porta"].ToString();
                    IP = objReader["IP"].ToString();
                    encontrado = true;
                }
                objReader.Close();
            }
            catch (Exception ex) { throw new Exception(ex.Message, ex); }
            finally { objConn.Close(); }

            return encontrado;
        }

        public void Excluir(int codigo)
        {
            try
            {
                // Product assignments to this kitchen and its ConfigLocal entries are cleared
                // first, and only then is the kitchen row deleted, so no product or configuration
                // row is left pointing at a removed code. Each step goes through its own object
                // built from the same connection string.
                var prods = new CALVONO.Consumer.Data.DbClient.clsProdutos(Conexao);
                prods.RemoverAtribuicaoCozinha(codigo);

                var cfg = new CALVONO.Consumer.Data.DbClient.clsConfigLocal(Conexao);
                cfg.Excluir(codigo);

                objCommand.CommandText = "DELETE FROM Cozinhas WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                objCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }

        }

        public System.Data.DataTable ListarTodos(IVersaoConsumer versao)
        {
            var dt = new DataTable();
            try
            {
                var fisrt = "";
                // A maximum of 0 or below means no limit. With a maximum of 3, the query starts
                // "SELECT FIRST 3 Cozinhas.Codigo". There is no ORDER BY, so which kitchens fall
                // within the limit follows the database's row order.
                if (versao.NumeroMaximoCozinhas > 0)
                {
                    fisrt = "FIRST " + versao.NumeroMaximoCozinhas.ToString() + " ";
                }
                objCommand.Parameters.Clear();
                // In Firebird, || gives null if either side is null, hence both COALESCEs. A
                // kitchen with no ConfigLocal row yields "* Somente Monitor * ", which TRIM turns
                // into "* Somente Monitor *". A printer "LPT1" with a null IP becomes "LPT1". A
                // kitchen with several ConfigLocal rows appears once per row.
                objCommand.CommandText = "SELECT " + fisrt + "Cozinhas.Codigo, Cozinhas.Descricao, " +
                                          "TRIM(COALESCE(ConfigLocal.Impressora, '" + SomenteMonitorDesc + "') || ' ' || COALESCE(ConfigLocal.IP, '')) AS IMPRESSORA " +
                                          "FROM Cozinhas LEFT JOIN ConfigLocal ON Cozinhas.Codigo = ConfigLocal.CodigoCozinha ";
                // Fill opens the command's connection itself when it is closed and closes it again
                // afterwards, which is why this method never calls Open.
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            return dt;
        }

        /// <summary>
        /// Lista todas as cozinhas com a configuração de impressão, mais as entradas virtuais de QR-Code (codigo 0) e Totem (codigo -1).
        /// </summary>
        public DataTable ListarTodosComImpressao()
        {
            var dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT Cozinhas.Codigo, Cozinhas.Descricao, " +
                    "COALESCE(ConfigLocal.IMPRESSORA, '" + SomenteMonitorDesc + "') AS IMPRESSORA, " +
                    "COALESCE(ConfigLocal.PORTA, '') AS PORTA, " +
                    "COALESCE(ConfigLocal.IP, '') AS IP, " +
                    "COALESCE(ConfigLocal.COLUNASIMPRESSAO, '') AS COLUNASIMPRESSAO, " +
                    "COALESCE(ConfigLocal.TAMANHOFONTE, '') AS TAMANHOFONTE, " +
                    "COALESCE(ConfigLocal.FECHARAOIMPRIMIR, '') AS FECHARAOIMPRIMIR, " +
                    "COALESCE(ConfigLocal.AUTOIMPRIMIRCOZINHA, '') AS AUTOIMPRIMIRCOZINHA, " +
                    "COALESCE(ConfigLocal.QUEBRALINHAFINAL, '') AS QUEBRALINHAFINAL, " +
                    "COALESCE(ConfigLocal.FONTE, '') AS FONTE, " +
                    "COALESCE(ConfigLocal.SOMENTETEXTO, '') AS SOMENTETEXTO " +
                    "FROM Cozinhas LEFT JOIN ConfigLocal ON Cozinhas.Codigo = ConfigLocal.CodigoCozinha ";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);

                // The virtual rows go after the database rows and carry only five values. The
                // other six columns take their column default, which for these adapter-built
                // columns is DBNull.
                dt?.Rows?.Add(new object[] { 0, "* Cardápio QR-Code *",    "Mesma do Caixa", "", "" });
                dt?.Rows?.Add(new object[] { -1, "* Totem *",              "Mesma do Caixa", "", "" });
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            return dt;
        }
    }
}
