/*
 * Builds SQL against the CONFIG table: a select of CODIGOCLIENTEGESTOR and VERSAO, and an update
 * of IMPORTARPRODUTO. Both are returned as SqlExecData for a caller to execute, and nothing here
 * runs SQL.
 */
using CALVONO.Common.Data.Command;
using Consumer.CommonObjects;
using FirebirdSql.Data.FirebirdClient;
using System.Text;

namespace Consumer.Services.Infra.RepositoriesCmd.Queries
{
    internal class ConfigQuery
    {
        public static SqlExecData<Abstractions.Data.Sql.ISqlCmdParam> CreateSelecao()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select ");
            sql.Append("  CODIGOCLIENTEGESTOR, VERSAO ");
            sql.Append("from CONFIG ");

            return new SqlExecData<Abstractions.Data.Sql.ISqlCmdParam>(sql.ToString());
        }
        public static SqlExecData<FbParameter> CreateUpdateImportarProduto(bool valor)
        {
            StringBuilder sql = new StringBuilder();
            // There is no where clause, so every CONFIG row gets the new IMPORTARPRODUTO value.
            sql.Append("update CONFIG set ");
            sql.Append("  IMPORTARPRODUTO = @ImportarProduto ");

            // The bool is stored as the OpcoesSN option string, Sim for true and Nao for false, so
            // readers must compare against those constants.
            string valorSimNao = valor ? OpcoesSN.Sim : OpcoesSN.Nao;
            FbParameter sqlParam = new FbParameter("@ImportarProduto", valorSimNao);

            return new SqlExecData<FbParameter>(sql.ToString())
            {
                Parameters = { sqlParam }
            };
        }
    }
}
