/*
 * Records field-level change history and lists it by date. InserirLote takes the field differences
 * produced by ComparadorDeObjetosResult and writes one LogAlteracao row per field. Each row is
 * tagged with the user, class, module and item it belongs to. ListarLogsAlteracoes reads those
 * rows back, joined to the user's name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common;
using static CALVONO.Common.Helper;

namespace CALVONO.Consumer.Data.DbClient
{
    public class  clsLogAlteracao : clsConexao
    {
        public clsLogAlteracao(string conexao) : base(conexao) { }        

        /// <summary>
        /// All rows share one open connection but no transaction, so if one insert fails the rows
        /// already written stay. An empty list opens and closes the connection and writes nothing.
        /// </summary>
        public void InserirLote(List<ComparadorDeObjetosResult> lstCampos, int codigoUsuario, string classe, string modulo, int codigoItem, string nomeItem)
        {
            try
            {
                objConn.Open();
                foreach (var item in lstCampos)
                {
                    objCommand.Parameters.Clear();
                    objCommand.Parameters.AddWithValue("@CodigoUsuario", codigoUsuario);
                    objCommand.Parameters.AddWithValue("@Classe", classe);
                    objCommand.Parameters.AddWithValue("@Modulo", modulo);
                    objCommand.Parameters.AddWithValue("@CodigoItem", codigoItem);
                    objCommand.Parameters.AddWithValue("@NomeItem", nomeItem);
                    objCommand.Parameters.AddWithValue("@Campo", item.Campo);
                    // Old and new values pass through Truncate(250) before being stored.
                    objCommand.Parameters.AddWithValue("@ValorAntigo", item.Valor1.Truncate(250));
                    objCommand.Parameters.AddWithValue("@ValorNovo", item.Valor2.Truncate(250));
                    // The timestamp is taken on the client for each row, so rows from one batch
                    // can differ slightly in DataHora.
                    objCommand.Parameters.AddWithValue("@DataHora", DateTime.Now);
                    objCommand.CommandText = 
                        "INSERT INTO LogAlteracao (CodigoUsuario, Classe, Modulo, CodigoItem, NomeItem, Campo, ValorAntigo, ValorNovo, DataHora) "+
                        "VALUES (@CodigoUsuario, @Classe, @Modulo, @CodigoItem, @NomeItem, @Campo, @ValorAntigo, @ValorNovo, @DataHora) RETURNING Codigo";
                    // The returned key is discarded; ExecuteScalar only runs the insert here.
                    objCommand.ExecuteScalar();
                }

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

        public DataTable ListarLogsAlteracoes(DateTime dataInicial, DateTime dataFinal)
        {
            DataTable dtTabela = new DataTable();

            try
            {
                objCommand.Parameters.Clear();
                objCommand.Parameters.AddWithValue("@dIni", dataInicial);
                objCommand.Parameters.AddWithValue("@dFim", dataFinal);

                // The range is inclusive, with newest first. The inner join with vwUsuarios leaves
                // out changes whose CodigoUsuario has no row in that view.
                objCommand.CommandText =
                    @"SELECT LogAlteracao.*, vwUsuarios.Nome
FROM LogAlteracao
INNER JOIN vwUsuarios ON vwUsuarios.Codigo = LogAlteracao.CodigoUsuario
WHERE LogAlteracao.DataHora BETWEEN @dIni AND @dFim ORDER BY LogAlteracao.DataHora DESC";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtTabela);

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }

        
    }
}
