/*
 * Lists suppliers from the Fornecedores table that have no DataDelete value, sorted by name, as a
 * DataTable filled by the inherited adapter. No method here reads or writes the address and
 * document properties.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;



namespace CALVONO.Consumer.Data.DbClient
{
    public class clsFornecedores : clsConexao
    {
        public clsFornecedores(string conexao) : base(conexao) { }


        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string FonePrincipal { get; set; }
        public string Email { get; set; }
        public string Endereco { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public string CnpjOuCpf { get; set; }
        public string RgOuIe { get; set; }

        public DataTable ListarTodos()
        {
            DataTable dt = new DataTable();
            try
            {
                objCommand.Parameters.Clear();
                objCommand.CommandText = "SELECT * FROM Fornecedores WHERE DataDelete IS NULL ";
                // The leading space keeps ORDER BY apart from the WHERE clause when the two
                // strings are joined.
                objCommand.CommandText += " ORDER BY Nome";
                this.objAdapter.SelectCommand = objCommand;
                this.objAdapter.Fill(dt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return dt;
        } //fim de listartodos

    }
}
