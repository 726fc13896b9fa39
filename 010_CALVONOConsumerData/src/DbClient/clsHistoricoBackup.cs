/*
 * Records backup runs in the HistoricoBackup table, deletes single entries and lists all of them.
 * Inserir sends the file, folder, status, version and note properties and takes the new key back
 * into Codigo. The list returns a DataTable and fills no properties.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsHistoricoBackup : clsConexao
    {
        public clsHistoricoBackup(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public string Arquivo { get; set; }
        public string Pasta { get; set; }
        public string Status { get; set; }
        public string Versao { get; set; }
        public string Observacao { get; set; }
        public DateTime DataHora { get; set; }

        public void Inserir()
        {
            try
            {
                // DataHora comes from the server's current_timestamp, so the DataHora property is
                // not sent. RETURNING Codigo supplies the generated key, which ExecuteScalar
                // reads.
                objCommand.CommandText = "INSERT INTO HistoricoBackup (Arquivo, Pasta, Status, Versao, Observacao, DataHora) VALUES (@Arquivo, @Pasta, @Status, @Versao, @Observacao, current_timestamp) RETURNING Codigo";
                objCommand.Parameters.Clear();
                // Each parameter's type is inferred from its string value, unlike the
                // FbDbType-typed parameter used in Excluir.
                objCommand.Parameters.AddWithValue("@Arquivo", Arquivo);
                objCommand.Parameters.AddWithValue("@Pasta", Pasta);
                objCommand.Parameters.AddWithValue("@Status", Status);
                objCommand.Parameters.AddWithValue("@Versao", Versao);
                objCommand.Parameters.AddWithValue("@Observacao", Observacao);
                objConn.Open();
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
              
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
       
        public void Excluir(int codigo)
        {
            try
            {
                // Removes one entry by key. A code that matches nothing deletes nothing and raises
                // no error.
                objCommand.CommandText = "DELETE FROM HistoricoBackup WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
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
      
        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                // Rows come back ordered by key rather than by DataHora. Fill opens and closes the
                // connection itself.
                objCommand.CommandText = "SELECT * FROM HistoricoBackup ORDER BY Codigo";
                this.objAdapter.SelectCommand = objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }
    }
}
