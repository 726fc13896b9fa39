/*
 * Builds cash-flow summaries for a date range as DataTables, either one row per day or one column
 * per month, from received payments (Pagamentos) and bills to pay (ContasPagar). Both methods
 * first build a table pre-filled with zeros for every day or month in the range. They then run a
 * UNION ALL query that totals gross receipts by payment date, net receipts by credit date, amounts
 * due by due date and amounts paid by payment date, and copy those totals into the matching cells.
 * Finally they compute running projected and realised balances. The usarFaturamento flag picks
 * either gross receipts by payment date or net receipts by credit date, and also changes the
 * receipts label. Labels come from ResumoFinanceiroRes, and the same strings serve as the keys for
 * writing and reading cells.
 */
using CALVONO.Common;
using System;
using System.Data;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Consumer;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsResumoFinanceiro : clsConexao
    {
        public clsResumoFinanceiro(string conexao) : base(conexao)
        {
        }

        public DataTable CarregarResumoDiario(Intervalo<DateTime> periodo, bool usarFaturamento)
        {
            // The receipts column is named with the Recebido label plus a suffix saying which date
            // the receipts are counted by. This combined string is the key for every later access
            // to that column.
            string sRecebido = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Recebido;
            if (usarFaturamento)
            {
                sRecebido = sRecebido + " " + global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.DataDoPagamento;
            }
            else
            {
                sRecebido = sRecebido + " " + global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.DataDoCredito;
            }
            string SaldoPrevisto = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.SaldoPrevistoRecebidoAPagar;
            string SaldoRealizado = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.SaldoRealizadoRecebidoPago;
            DateTime DataInicio = periodo.Inicio;
            DateTime DataTermino = periodo.Termino;
            var dtTemp = DataInicio;
            DataTable dtResumoDiario = new DataTable();
            dtResumoDiario.Columns.Add(global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Data, typeof(DateTime));
            dtResumoDiario.Columns.Add(sRecebido, typeof(decimal));
            dtResumoDiario.Columns.Add(global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.APagar, typeof(decimal));
            dtResumoDiario.Columns.Add(global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Pago, typeof(decimal));
            dtResumoDiario.Columns.Add(SaldoPrevisto, typeof(decimal));
            dtResumoDiario.Columns.Add(SaldoRealizado, typeof(decimal));
            // The date column is the primary key, so Rows.Find can locate a day by its DateTime.
            // The match is exact, including the time of day, so the query's dates line up with
            // these rows only when periodo.Inicio has no time part.
            dtResumoDiario.PrimaryKey = new DataColumn[] { dtResumoDiario.Columns[0] };
            // Adds one zeroed row per day from Inicio to Termino inclusive; for example, the 1st
            // to the 3rd gives three rows. If Termino is earlier than Inicio, the table stays
            // empty.
            while (dtTemp <= DataTermino)
            {
                DataRow dr = dtResumoDiario.NewRow();
                dr[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Data] = dtTemp;
                dr[sRecebido] = 0;
                dr[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.APagar] = 0;
                dr[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Pago] = 0;
                dr[SaldoPrevisto] = 0;
                dr[SaldoRealizado] = 0;
                dtResumoDiario.Rows.Add(dr);
                dtTemp = dtTemp.AddDays(1);
            }
            try
            {
                // Each UNION ALL branch supplies one measure and zeros for the rest, so summing
                // per Data gives all four totals for a day in one result row. A null ValorPago
                // counts as 0. ValorRecebido removes PERCENTUALTAXA percent and cuts the result to
                // two decimals with TRUNC: Valor 200 at 2.5 gives 200 - 5 = 195.00.
                objCommand.CommandText = @"SELECT
                        Data,
                        sum(ValorReceber) as ValorReceber,
                        sum(ValorPagar) as ValorPagar,
                        sum(ValorPago) as ValorPago,
                        sum(ValorRecebido) as ValorRecebido
    
                        FROM
                        (
                        SELECT
                            cast(pg.DataPagamento as date) as Data,
                            pg.Valor as ValorReceber,
                            0 as ValorPagar,
                            0 as ValorPago,
                            0 as ValorRecebido
                        FROM Pagamentos pg
                        WHERE pg.DataPagamento BETWEEN @DataInicio AND @DataTermino AND pg.DataDelete IS NULL

                        UNION ALL

                        SELECT
                            cp.DataVencimento as Data,
                            0 as ValorReceber,
                            cp.Valor as ValorPagar,
                            0 as ValorPago,
                            0 as ValorRecebido
                        FROM ContasPagar cp
                        WHERE 
                            cp.DataVencimento BETWEEN @DataInicio AND @DataTermino and
                            cp.DATADELETE is null

                        UNION ALL

                        SELECT
                            cp.DataPagamento as Data,
                            0 as ValorReceber,
                            0 as ValorPagar,
                            COALESCE(cp.ValorPago, 0) as ValorPago,
                            0 as ValorRecebido
                        FROM ContasPagar cp
                        WHERE 
                            cp.DataPagamento BETWEEN @DataInicio AND @DataTermino and
                            cp.DATADELETE is null

                        UNION ALL

                        SELECT
                            cast(pg.DataCredito as date) as Data,
                            0 as  ValorReceber,
                            0 as ValorPagar,
                            0 as ValorPago,
                            TRUNC((pg.VALOR - (pg.VALOR * pg.PERCENTUALTAXA / 100)),2) as ValorRecebido
                        FROM Pagamentos pg
                        WHERE pg.DataCredito BETWEEN @DataInicio AND @DataTermino AND pg.DataDelete IS NULL

                        ) Resumo

                        GROUP BY Data ORDER BY Data";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@DataInicio", FbDbType.TimeStamp).Value = DataInicio;
                objCommand.Parameters.Add("@DataTermino", FbDbType.TimeStamp).Value = DataTermino;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                // With no result rows, the balance loop is skipped and the balance columns keep
                // their zeros, which is also what the running sums would give.
                if (objReader.HasRows)
                {
                    DateTime vDataResumo;
                    decimal vValorReceber = 0;
                    decimal vValorReceberEfetivo = 0;
                    decimal vValorPagar = 0;
                    decimal vValorPago = 0;
                    while (objReader.Read())
                    {
                        vDataResumo = Convert.ToDateTime(objReader["Data"]);
                        vValorReceber = Convert.ToDecimal(objReader["ValorReceber"]);
                        vValorPagar = Convert.ToDecimal(objReader["ValorPagar"]);
                        vValorPago = Convert.ToDecimal(objReader["ValorPago"]);
                        vValorReceberEfetivo = Convert.ToDecimal(objReader["ValorRecebido"]);
                        // A date from the query that has no row in the table is skipped.
                        DataRow row = dtResumoDiario.Rows.Find(vDataResumo);
                        if (row != null)
                        {
                            // Both receipt totals are read, but only the one chosen by
                            // usarFaturamento is stored.
                            if (usarFaturamento)
                            {
                                row[sRecebido] = vValorReceber;
                            } else
                            {
                                row[sRecebido] = vValorReceberEfetivo;
                            }
                            
                            row[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.APagar] = vValorPagar;
                            row[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Pago] = vValorPago;
                        }
                    }
                    objReader.Close();
                    decimal vSaldoPrevisto = 0;
                    decimal vSaldoRealizado = 0;
                    // Rows are visited in the order they were added, which is ascending date, so
                    // each day's balance includes every earlier day in the range. Example: day 1
                    // has receipts 100, due 30 and paid 0, and day 2 has 0, 50 and 30. Projected
                    // goes 70 then 20, and realised goes 100 then 70.
                    foreach (DataRow dr in dtResumoDiario.Rows)
                    {
                        vValorReceber = Convert.ToDecimal(dr[sRecebido]);
                        vValorPagar = Convert.ToDecimal(dr[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.APagar]);
                        vValorPago = Convert.ToDecimal(dr[global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Pago]);
                        vSaldoRealizado = vSaldoRealizado + (vValorReceber - vValorPago);
                        vSaldoPrevisto = vSaldoPrevisto + (vValorReceber - vValorPagar);
                        dr[SaldoRealizado] = vSaldoRealizado;
                        dr[SaldoPrevisto] = vSaldoPrevisto;
                    }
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
            return dtResumoDiario;
        }

        /// <summary>
        /// Forms the month column name as the year followed by the month with a leading zero, for
        /// example (2024, 3) gives "03" and then "202403". Column creation and the mapping of query
        /// rows both call this, so the two sides produce the same name.
        /// </summary>
        private string MontarNomeColuna(int ano, int mes)
        {
            string vmes = "0" + mes.ToString();
            vmes = ano.ToString() + vmes.PadRight(2);
            return vmes;
        }

        /// <summary>
        /// Returns a pivot table: five labelled rows (receipts, due, paid, projected balance,
        /// realised balance) and one decimal column per month in the range, after the Descricao
        /// column.
        /// </summary>
        public DataTable CarregarResumoMensal(Intervalo<DateTime> periodo, string[] meses, bool usarFaturamento)
        {
            string vRecebido = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Recebido;
            if (usarFaturamento)
            {
                vRecebido = vRecebido + " " + global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.DataDoPagamento;
            }
            else
            {
                vRecebido = vRecebido + " " + global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.DataDoCredito;
            }
            string vAPagar = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.APagar;
            string vPago = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Pago;
            string vSaldoPrevisto = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.SaldoPrevistoRecebidoAPagar;
            string vSaldoRealizado = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.SaldoRealizadoRecebidoPago;
            string vNomeColuna = "";
            DataTable dtResumoMensal = new DataTable();
            DataRow dr = null;
            DataColumn dc = new DataColumn("Descricao", typeof(string));
            dc.Caption = global::Consumer.Resources.App.Forms.ResumoFinanceiroRes.Descricao;
            dtResumoMensal.Columns.Add(dc);
            // The label text is the primary key, so each row is later found by its label through
            // Rows.Find. The five labels must also be distinct, because Rows.Add throws on a
            // duplicate key.
            dtResumoMensal.PrimaryKey = new DataColumn[] { dc };
            int iAno = periodo.Inicio.Year;
            int iMes = periodo.Inicio.Month;
            // Adds a column for every month from the start month to the end month inclusive, and
            // after month 12 moves to January of the next year. The days are ignored here:
            // 2024-03-10 to 2024-05-02 gives 202403, 202404 and 202405, while the query still
            // filters on the exact bounds.
            while (iAno < periodo.Termino.Year || (iAno == periodo.Termino.Year && iMes <= periodo.Termino.Month))
            {
                vNomeColuna = MontarNomeColuna(iAno, iMes);
                dc = new DataColumn(vNomeColuna, typeof(decimal));
                // The caption is the first three characters of meses[iMes - 1], a slash, and the
                // two-digit year from the column name ("202403" gives "24"). So meses must have an
                // entry, of at least three characters, for every month reached, with January at
                // index 0.
                dc.Caption = meses[iMes - 1].Substring(0, 3) + "/" + vNomeColuna.Substring(2, 2);
                dtResumoMensal.Columns.Add(dc);
                iMes = iMes + 1;
                if (iMes > 12)
                {
                    iMes = 1;
                    iAno = iAno + 1;
                }
            }
            // Creates the five rows in a fixed order and zeroes every month column; j starts at 1
            // because column 0 is Descricao.
            for (int i = 0; i <= 4; i++)
            {
                string vDescricaoResumo = "";
                switch (i)
                {
                    case 0:
                        vDescricaoResumo = vRecebido;
                        break;
                    case 1:
                        vDescricaoResumo = vAPagar;
                        break;
                    case 2:
                        vDescricaoResumo = vPago;
                        break;
                    case 3:
                        vDescricaoResumo = vSaldoPrevisto;
                        break;
                    case 4:
                        vDescricaoResumo = vSaldoRealizado;
                        break;
                }
                dr = dtResumoMensal.NewRow();
                dr["Descricao"] = vDescricaoResumo;
                for (int j = 1; j < dtResumoMensal.Columns.Count; j++)
                {
                    dr[j] = 0;
                }
                dtResumoMensal.Rows.Add(dr);
            }
            try
            {
                objCommand.CommandText = @"SELECT
                        extract(YEAR from Data) as Ano,
                        extract(MONTH from Data) as Mes,
                        sum(ValorReceber) as ValorReceber,
                        sum(ValorPagar) as ValorPagar,
                        sum(ValorPago) as ValorPago,
                        sum(ValorRecebido) as ValorRecebido
                        FROM
                        (
                        SELECT
                            cast(pg.DataPagamento as date) as Data,
                            pg.Valor as ValorReceber,
                            0 as ValorPagar,
                            0 as ValorPago,
                            0 as ValorRecebido
                        FROM Pagamentos pg
                        WHERE pg.DataPagamento BETWEEN @DataInicio AND @DataTermino AND pg.DataDelete IS NULL

                        UNION ALL

                        select
                            cp.DataVencimento as Data,
                            0 as ValorReceber,
                            cp.Valor as ValorPagar,
                            0 as ValorPago,
                            0 as ValorRecebido
                        FROM ContasPagar cp
                        WHERE 
                            cp.DataVencimento BETWEEN @DataInicio AND @DataTermino and
                            cp.DATADELETE is null

                        UNION ALL

                        select
                            cp.DataPagamento as Data,
                            0 as ValorReceber,
                            0 as ValorPagar,
                            COALESCE(cp.ValorPago, 0) as ValorPago,
                            0 as ValorRecebido
                        FROM ContasPagar cp
                        WHERE 
                            cp.DataPagamento BETWEEN @DataInicio AND @DataTermino and
                            cp.DATADELETE is null

                        UNION ALL

                        SELECT
                            cast(pg.DataCredito as date) as Data,
                            0 ValorReceber,
                            0 as ValorPagar,
                            0 as ValorPago,
                            TRUNC(pg.VALOR - (pg.VALOR * pg.PERCENTUALTAXA / 100),2) as ValorRecebido
                        FROM Pagamentos pg
                        WHERE pg.DataCredito BETWEEN @DataInicio AND @DataTermino AND pg.DataDelete IS NULL


                        ) Resumo
                        GROUP BY extract(YEAR from Data), extract(MONTH from Data)
                        ORDER BY Ano, Mes";
                objCommand.Parameters.Clear();
                objCommand.Parameters.Add("@DataInicio", FbDbType.TimeStamp).Value = periodo.Inicio;
                objCommand.Parameters.Add("@DataTermino", FbDbType.TimeStamp).Value = periodo.Termino;
                objConn.Open();
                objReader = objCommand.ExecuteReader();
                if (objReader.HasRows)
                {
                    int vAno;
                    int vMes;
                    decimal vValorReceber = 0;
                    decimal vValorPagar = 0;
                    decimal vValorPago = 0;
                    while (objReader.Read())
                    {
                        vAno = Convert.ToInt32(objReader["Ano"]);
                        vMes = Convert.ToInt32(objReader["Mes"]);
                        // The query's year and month become the same column name used when the
                        // columns were created. The query bounds are the same dates the column
                        // loop spans, so the column exists.
                        vNomeColuna = MontarNomeColuna(vAno, vMes);
                        if (usarFaturamento)
                        {
                            vValorReceber = Convert.ToDecimal(objReader["ValorReceber"]);
                        }
                        else
                        {
                            vValorReceber = Convert.ToDecimal(objReader["ValorRecebido"]);
                        }
                        vValorPagar = Convert.ToDecimal(objReader["ValorPagar"]);
                        vValorPago = Convert.ToDecimal(objReader["ValorPago"]);
                        // Only the receipts, due and paid rows are written from the query. The two
                        // balance rows are computed in the loop below.
                        dr = dtResumoMensal.Rows.Find(vRecebido);
                        dr[vNomeColuna] = vValorReceber;
                        dr = dtResumoMensal.Rows.Find(vAPagar);
                        dr[vNomeColuna] = vValorPagar;
                        dr = dtResumoMensal.Rows.Find(vPago);
                        dr[vNomeColuna] = vValorPago;
                    }
                    objReader.Close();
                    decimal vSaldoPrevistoAcumulado = 0;
                    decimal vSaldoRealizadoAcumulado = 0;
                    decimal vValorSaldoPrevisto = 0;
                    decimal vValorSaldoRealizado = 0;
                    vSaldoRealizadoAcumulado = 0;
                    // Walks the month columns left to right, which is chronological because they
                    // were created in that order. It carries the projected balance (receipts minus
                    // due) and the realised balance (receipts minus paid) forward. Example:
                    // receipts 1000 and 400, due 600 and 900, paid 500 and 700 give projected 400
                    // then -100 and realised 500 then 200.
                    for (int i = 1; i < dtResumoMensal.Columns.Count; i++)
                    {
                        vNomeColuna = dtResumoMensal.Columns[i].ColumnName;
                        dr = dtResumoMensal.Rows.Find(vRecebido);
                        vValorReceber = Convert.ToDecimal(dr[vNomeColuna]);
                        dr = dtResumoMensal.Rows.Find(vAPagar);
                        vValorPagar = Convert.ToDecimal(dr[vNomeColuna]);
                        dr = dtResumoMensal.Rows.Find(vPago);
                        vValorPago = Convert.ToDecimal(dr[vNomeColuna]);
                        vValorSaldoPrevisto = (vSaldoPrevistoAcumulado + (vValorReceber - vValorPagar));
                        vSaldoPrevistoAcumulado = vValorSaldoPrevisto;
                        dr = dtResumoMensal.Rows.Find(vSaldoPrevisto);
                        dr[vNomeColuna] = vValorSaldoPrevisto;
                        vValorSaldoRealizado = (vSaldoRealizadoAcumulado + (vValorReceber - vValorPago));
                        vSaldoRealizadoAcumulado = vValorSaldoRealizado;
                        dr = dtResumoMensal.Rows.Find(vSaldoRealizado);
                        dr[vNomeColuna] = vValorSaldoRealizado;
                    }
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
            return dtResumoMensal;
        }
    }
}
