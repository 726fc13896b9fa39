/*
 * Reads and writes rows of the Etiquetas table in a Firebird database, and lists the observations
 * and complements linked to a label through the EtiquetasObservacoes and EtiquetasComplementos
 * tables. Codigo, Descricao and Tipo act as the record buffer: Inserir and Alterar send them,
 * Pesquisar fills them, and the list methods return DataTables without touching them. Every method
 * clears and reuses the one inherited command, so calls on the same instance must not overlap. Any
 * failure is rethrown as a plain Exception with the same message and the provider error as its
 * InnerException.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsEtiquetas : clsConexao
    {
        public clsEtiquetas(string conexao) : base(conexao) { }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string Tipo { get; set; }

        public void Inserir()
        {
            try
            {
                // RETURNING Codigo makes the insert yield the key Firebird assigned, and
                // ExecuteScalar reads it back into Codigo. Any value set in Codigo beforehand is
                // not sent.
                objCommand.CommandText = "INSERT INTO Etiquetas (Descricao, Tipo) VALUES (@Descricao, @Tipo) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = Tipo;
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
        } //fim de inserir

        public void Alterar()
        {
            try
            {
                // Codigo selects the row. If no row has that code, nothing is updated and no error
                // is raised, because the affected-row count is not checked.
                objCommand.CommandText = "UPDATE Etiquetas SET Descricao=@Descricao, Tipo=@Tipo WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@Tipo", FbDbType.VarChar).Value = Tipo;
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = Codigo;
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
        } //fim de alterar

        public bool Pesquisar(int codigo)
        {
            // Stays false when no row matches, and the properties then keep whatever values they
            // held before the call.
            bool result = false;
            try
            {
                objCommand.CommandText = "SELECT * FROM Etiquetas WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Codigo", FbDbType.Integer).Value = codigo;
                objConn.Open();
                this.objReader = objCommand.ExecuteReader();
                if (objReader.Read())
                {
                    // Convert.ToInt32 throws on a null key, while ToString on a database null
                    // gives an empty string, so a null Descricao or Tipo loads as "".
                    Codigo = Convert.ToInt32(objReader["Codigo"]);
                    Descricao = objReader["Descricao"].ToString();
                    Tipo = objReader["Tipo"].ToString();
                    result = true;
                }
                this.objReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                objConn.Close();
            }
            return result;
        } //fim de pesquisar


        /// <summary>
        /// A null tipo lists every type, while any other value, even an empty string, adds a Tipo
        /// filter. Rows with DataDelete set are left out.
        /// </summary>
        public DataTable ListarTodos(string tipo=null)
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();

                string whereTipo = "";
                if (tipo != null)
                {
                    objCommand.Parameters.Add("@Tipo", tipo);
                    // With tipo "A" the final text is "SELECT * FROM Etiquetas WHERE DataDelete IS
                    // NULL  AND Tipo=@Tipo  ORDER BY Descricao". The surrounding spaces keep the
                    // clauses apart.
                    whereTipo = " AND Tipo=@Tipo ";
                }
                
                objCommand.CommandText = "SELECT * FROM Etiquetas WHERE DataDelete IS NULL " + whereTipo + " ORDER BY Descricao";
                this.objAdapter.SelectCommand = objCommand;
                // Fill opens the closed connection itself and closes it again afterwards, which is
                // why the list methods have no Open or Close.
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        } //fim de listartodos

        /// <summary>
        /// Follows the link table from the label to its observations and returns only their Codigo
        /// and Descricao, sorted by description. A label with no links yields an empty table.
        /// </summary>
        public DataTable ListarObservacoes(int CodigoEtiqueta)
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoEtiqueta", FbDbType.Integer).Value = CodigoEtiqueta;
                objCommand.CommandText = "SELECT Observacoes.Codigo, Observacoes.Descricao FROM Observacoes INNER JOIN EtiquetasObservacoes ON Observacoes.Codigo=EtiquetasObservacoes.CodigoObservacao WHERE EtiquetasObservacoes.CodigoEtiqueta=@CodigoEtiqueta ORDER BY Observacoes.Descricao";
                this.objAdapter.SelectCommand = objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;


        } //fim listarobservacoes

        public DataTable ListarComplementos(int CodigoEtiqueta)
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoEtiqueta", FbDbType.Integer).Value = CodigoEtiqueta;
                objCommand.CommandText = "SELECT Complementos.Codigo, Complementos.Descricao, Complementos.Valor FROM Complementos INNER JOIN EtiquetasComplementos ON Complementos.Codigo=EtiquetasComplementos.CodigoComplemento WHERE EtiquetasComplementos.CodigoEtiqueta=@CodigoEtiqueta ORDER BY Complementos.Descricao";
                this.objAdapter.SelectCommand = objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;

        } //fim de listarcomplementos

        /// <summary>
        /// Writes only the Ordem column of the given label, without using the properties. Pesquisar
        /// does not load Ordem back into this object.
        /// </summary>
        public void AlterarOrdem(int codigoEtiqueta, int ordem)
        {
            try
            {
                objCommand.CommandText = "UPDATE Etiquetas SET Ordem=@Ordem WHERE Codigo=@Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@Ordem", ordem);
                objCommand.Parameters.AddWithValue("@Codigo", codigoEtiqueta);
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
        } //fim de alterarordem



    }
}
