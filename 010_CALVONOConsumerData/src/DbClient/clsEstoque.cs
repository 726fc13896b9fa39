/*
 * Records stock movements for products in the Estoque table and lists a product's movements
 * together with the name of the user tied to each one. Inserir sends the properties, keeps the
 * code the database assigned and opens and closes the inherited connection itself.
 * ListarPorProduto fills a DataTable through the inherited adapter, whose Fill opens and closes
 * the connection.
 */
using System;

using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsEstoque : clsConexao
    {
        public clsEstoque(string conexao)
            : base(conexao)
        { }

        public int Codigo { get; set; }
        public int CodigoProduto { get; set; }
        /// <summary>
        /// Null when no user is tied to the movement. It is sent with AddWithValue so the nullable
        /// value is passed as it is.
        /// </summary>
        public int? CodigoUsuario { get; set; }
        public DateTime DataCadastro { get; set; }
        public int Quantidade { get; set; }
        public string CodigoBarras { get; set; }
        public string Observacao { get; set; }

        public void Inserir()
        {

            try
            {
                objCommand.CommandText = "INSERT INTO Estoque (CodigoProduto, DataCadastro, Quantidade, CodigoBarras, Observacao, CodigoUsuario) VALUES (@CodigoProduto, @DataCadastro, @Quantidade, @CodigoBarras, @Observacao, @CodigoUsuario) RETURNING Codigo";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@CodigoProduto", FbDbType.Integer).Value = this.CodigoProduto;
                objCommand.Parameters.Add("@DataCadastro", FbDbType.TimeStamp).Value = this.DataCadastro;
                objCommand.Parameters.Add("@Quantidade", FbDbType.Integer).Value = this.Quantidade;
                objCommand.Parameters.Add("@CodigoBarras", FbDbType.VarChar).Value = this.CodigoBarras;
                objCommand.Parameters.Add("@Observacao", FbDbType.VarChar).Value = this.Observacao;
                objCommand.Parameters.AddWithValue("@CodigoUsuario", this.CodigoUsuario);
                objConn.Open();
                // RETURNING Codigo makes ExecuteScalar return the new row's code, which is kept in
                // Codigo on this object.
                Codigo = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            finally
            { objConn.Close(); }

        }

        /// <summary>
        /// Lista movimentações de estoque de um produto com o nome do usuário.
        /// </summary>
        public System.Data.DataTable ListarPorProduto(int codigoProduto)
        {
            var dt = new System.Data.DataTable();
            try
            {
                objCommand.Parameters.Clear();
                // The parameter is matched by name when Fill runs, so adding it before CommandText
                // is set makes no difference.
                objCommand.Parameters.AddWithValue("@CodigoProduto", codigoProduto);
                // LEFT JOIN keeps movements with no user or an unknown user, and their Nome is
                // then null. Rows come out newest DataCadastro first.
                objCommand.CommandText = @"SELECT Estoque.*, vwUsuarios.Nome
FROM Estoque
LEFT JOIN vwUsuarios ON vwUsuarios.Codigo = Estoque.CodigoUsuario
WHERE Estoque.CodigoProduto = @CodigoProduto
ORDER BY Estoque.DataCadastro DESC
";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dt);
            }
            catch (Exception ex)
            { throw new Exception(ex.Message, ex); }
            return dt;
        }
    }
}
