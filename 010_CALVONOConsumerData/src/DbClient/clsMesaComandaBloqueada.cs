/*
 * Keeps the set of blocked table/comanda numbers in MesaComandaBloqueada, where Numero is the only
 * column used. Callers insert or delete a number, list all numbers as a DataTable or a List<int>,
 * and test a single number. Each write opens and closes the shared connection itself, while the
 * listing relies on the adapter's Fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsMesaComandaBloqueada : clsConexao
    {
        public clsMesaComandaBloqueada(string conexao) : base(conexao) { }

        /// <summary>
        /// The number written by Inserir; the other methods take their number as a parameter
        /// instead.
        /// </summary>
        public int Numero { get; set; }

        public void Inserir()
        {
            objCommand.CommandText = "INSERT INTO MesaComandaBloqueada (Numero) " +
                                     " VALUES (@Numero) ";

            objCommand.Parameters.Clear();
            objCommand.Parameters.Add("@Numero", FbDbType.Integer).Value = Numero;

            try
            {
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

        /// <summary>
        /// Listar todas as mesas/comandas bloqueadas.
        /// </summary> 
        /// <returns>DataTable</returns>
        public DataTable ListarTodos()
        {
            var dtTabela = new DataTable();

            objCommand.Parameters.Clear();
            objCommand.CommandText = "SELECT Numero from MesaComandaBloqueada ";

            try
            {
                // Rows come back ordered by SQL, then are sorted again by the view. ToTable
                // returns a new table built from that view, which replaces dtTabela.
                objCommand.CommandText += " ORDER BY Numero";
                objAdapter.SelectCommand = objCommand;
                objAdapter.Fill(dtTabela);
                dtTabela.DefaultView.Sort = "Numero";
                dtTabela = dtTabela.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return dtTabela;
        }

        /// <summary>
        /// Listar os números de todas as mesas/comandas bloqueadas.
        /// </summary> 
        /// <returns>List</returns>
        public List<int> ListarTodosL()
        {
            var listTabela = new List<int>();

            foreach (DataRow row in ListarTodos().Rows)
            {
                // Each value is unboxed directly to int, so the column must come back as a 32-bit
                // integer.
                int numero = (int)row["Numero"];
                listTabela.Add(numero);
            }
            
            return listTabela;
        }
        
        /// <summary>
        /// Despite its name, codigo is matched against Numero; deleting a number that is not
        /// blocked affects no rows and raises no error.
        /// </summary>
        public void Excluir(int codigo)
        {
            try
            {
                objCommand.CommandText = "DELETE FROM MesaComandaBloqueada WHERE Numero = @Numero ";

                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@Numero", FbDbType.Integer).Value = codigo;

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

        public bool VerificarBloqueado(int codigo)
        {
            bool blBloqueado = false;

            objCommand.Parameters.Clear();
            objCommand.CommandText = "select Numero from MesaComandaBloqueada where Numero = @Numero ";

            objCommand.Parameters.Add("@Numero", FbDbType.Integer).Value = codigo;

            try
            {
                objConn.Open();

                // ExecuteScalar gives null when no row matches, so any returned row means the
                // number is blocked.
                if (objCommand.ExecuteScalar() != null)
                {
                    blBloqueado = true;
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
            return blBloqueado;
        }
    }
}
