/*
 * Logs phone calls into HistoricoChamadas, lists them with the contact's and the user's names, and
 * purges old ones by date. Inserir sends the five properties as they stand, including the
 * DataCadastro chosen by the caller, and reads back no key. ListarTodos joins Contatos twice, once
 * for the called contact and once for the user, while Excluir clears everything up to a cutoff.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsHistoricoChamadas : clsConexao
    {
        public clsHistoricoChamadas(string conexao) : base(conexao) { }

        /// <summary>
        /// May be null for a call with no contact. ListarTodos then shows the stored Descricao in
        /// place of a contact name.
        /// </summary>
        public int? CodigoContato { get; set; }
        public string Numero { get; set; }
        public string Descricao { get; set; }
        public int CodigoUsuario { get; set; }
        public DateTime DataCadastro { get; set; }

        public void Inserir()
        {
            try
            {
                objCommand.CommandText = "INSERT INTO HistoricoChamadas (CodigoContato, Numero, Descricao, CodigoUsuario, DataCadastro) VALUES (@CodigoContato, @Numero, @Descricao, @CodigoUsuario, @DataCadastro)";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoContato", FbDbType.Integer).Value = CodigoContato;
                objCommand.Parameters.Add("@Numero", FbDbType.VarChar).Value = Numero;
                objCommand.Parameters.Add("@Descricao", FbDbType.VarChar).Value = Descricao;
                objCommand.Parameters.Add("@CodigoUsuario", FbDbType.Integer).Value = CodigoUsuario;
                objCommand.Parameters.Add("@DataCadastro", FbDbType.TimeStamp).Value = DataCadastro;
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
                objCommand.CommandText = "SELECT HistoricoChamadas.CODIGOCONTATO, HistoricoChamadas.CODIGOUSUARIO, ";
                objCommand.CommandText += " HistoricoChamadas.DATACADASTRO, HistoricoChamadas.NUMERO, ";
                // When the left join finds no contact, cliente.Nome is null and coalesce falls
                // back to the stored description. A matched contact's name replaces that
                // description.
                objCommand.CommandText += " coalesce(cliente.Nome, HistoricoChamadas.DESCRICAO) DESCRICAO, ";
                objCommand.CommandText += " usuario.Nome AS NOMEUSUARIO ";
                objCommand.CommandText += " FROM HistoricoChamadas ";
                objCommand.CommandText += "     LEFT JOIN  Contatos cliente ON cliente.Codigo = HistoricoChamadas.CodigoContato ";
                // Because this is an inner join, a call whose CodigoUsuario has no row in Contatos
                // is left out of the list.
                objCommand.CommandText += "     INNER JOIN Contatos usuario ON usuario.Codigo = HistoricoChamadas.CodigoUsuario ";
                objCommand.CommandText += "     ORDER BY DataCadastro DESC";
                
                this.objAdapter.SelectCommand = objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        }

        public void Excluir(DateTime AntesDe)
        {
            try
            {

                // The comparison is inclusive, so a cutoff at midnight also removes calls stamped
                // exactly at midnight.
                objCommand.CommandText = "DELETE FROM HistoricoChamadas WHERE DataCadastro <= @AntesDe";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@AntesDe", FbDbType.TimeStamp).Value = AntesDe;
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
        //fim de excluir

    }
    //fim de classe
}
//fim de namespace
