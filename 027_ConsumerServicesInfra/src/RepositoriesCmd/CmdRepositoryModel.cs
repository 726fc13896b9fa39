/*
 * Runs raw SQL reads and writes over the inherited Connection for the repositories built on it.
 * Every protected overload ends in one private reader loop or one of two non-query routines. Each
 * of these builds a command, opens the connection through AbrirConexao, executes, and in finally
 * closes the connection only when its fechar flag is set. Reads map every row into a list through
 * a caller-supplied function before the connection is closed, so a result can be enumerated
 * repeatedly without going back to the database. Failures other than a closed connection are
 * passed to ConexaoCorrompida.DescartarSeCorrompida and rethrown.
 */
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects;
using Consumer.Db.Firebird.EF.Interception;
using Consumer.Utils.Extensions.Logging;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data.Command;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
using CALVONO.Common.Data.Command.Sql;
using CALVONO.Common.Data.Command.Sql.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public abstract class CmdRepositoryModel : CmdRepository
    {
        public CmdRepositoryModel(IDbConnection connection) : base(connection) {}

        /// <summary>
        /// Reads every row with mapFunc into a list, so an empty result set gives an empty list
        /// rather than null. A connection that is still not open after AbrirConexao is logged as an
        /// error and rethrown here, whereas the update routines swallow that case.
        /// </summary>
        private IEnumerable<T> ExecuteSelect<T>(string sqlText, IList<ISqlCmdParam> sqlParams, Func<IDataReader, T> mapFunc)
        {
            var list = new List<T>();
            T item;
            // Set from AbrirConexao's result; finally closes the connection only when this is
            // true.
            bool fechar = false;
            try
            {
                using (var cmd = Connection.CreateCommand())
                {
                    cmd.CommandText = sqlText;
                    foreach (var param in sqlParams)
                    {
                        var dbparam = cmd.CreateParameter();
                        dbparam.ParameterName = param.Name;
                        // A null parameter value is bound as DBNull.Value, so the parameter goes
                        // to the database as SQL NULL.
                        dbparam.Value = param.Value ?? DBNull.Value;
                        cmd.Parameters.Add(dbparam);
                    }
                    fechar = AbrirConexao();
                    if (Connection.State != ConnectionState.Open)
                    {
                        // Forces the close in finally for this failed attempt even though
                        // AbrirConexao did not ask for it.
                        fechar = true;
                        throw new RuleValidationException("A conexão não está aberta.");
                    }
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            item = mapFunc(reader);
                            list.Add(item);
                        }
                    }
                }
            }
            catch (RuleValidationException e)
            {
                Logger?.WriteError(e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                // Any other failure is logged with the full exception. The connection and the
                // exception then go to ConexaoCorrompida.DescartarSeCorrompida, and the original
                // exception is rethrown.
                ConexaoCorrompida.DescartarSeCorrompida(Connection, e);
                throw;
            }
            finally
            {
                if (fechar)
                    Connection.Close();
                // Only logs: when fechar was false the connection stays open and is not closed
                // here.
                if (Connection.State == ConnectionState.Open)
                    Logger?.WriteInfo("A conexão permaneceu aberta.");
            }
            return list;
        }

        /// <summary>
        /// Builds SQL from a CommandQuery plus filters, ordering and paging taken from a
        /// CmdSelectParam. If selParam is any other ISelectParam or null, the command has no filter
        /// or order lists and no parameters. WHERE fragments and their bound parameters come from
        /// the same predicates, which keeps the two in step.
        /// </summary>
        protected IEnumerable<T> ExecutarSelectInterno<T>(ISelectParam selParam, CommandQuery cmdQuery, Func<IDataReader, T> mapFunc)
        {
            IList<string> filterList = null;
            IList<string> orderList = null;
            IList<ISqlCmdParam> parameters = new List<ISqlCmdParam>();

            var sel = selParam as CmdSelectParam;
            if (sel != null)
            {
                if (sel.Filters != null)
                {
                    var predicates = sel.Filters.CreatePredicates(cmdQuery.Aliases, null);
                    filterList = predicates.CreateFilterList();
                    parameters = predicates.CreateParameters();
                }
                if (sel.Orders?.Count > 0)
                {
                    orderList = SelectHelper.CreateOrderList(cmdQuery.Aliases, sel.Orders);
                }
            }

            // sel may be null here, and a null cast passes no pagination to
            // SelectHelper.CreateCommand.
            var sqlCmd = SelectHelper.CreateCommand(cmdQuery, filterList, orderList, (IPaginationOptions)sel);
            return ExecuteSelect(sqlCmd, parameters, mapFunc);
        }

        /// <summary>
        /// These overloads only adapt their input for ExecuteSelect. ISqlCmd and SqlExecData supply
        /// both text and parameters, and a plain string runs with an empty parameter list.
        /// </summary>
        protected IEnumerable<T> ExecutarSelectInterno<T>(ISqlCmd sqlCmd, Func<IDataReader, T> mapFunc)
        {
            return ExecuteSelect(sqlCmd.SqlText, sqlCmd.Parameters, mapFunc);
        }

        protected IEnumerable<T> ExecutarSelectInterno<T>(SqlExecData<ISqlCmdParam> sqlExec, Func<IDataReader, T> mapFunc)
        {
            return ExecuteSelect(sqlExec.Command, sqlExec.Parameters, mapFunc);
        }

        protected IEnumerable<T> ExecutarSelectInterno<T>(string sqlCmd, Func<IDataReader, T> mapFunc)
        {
            return ExecuteSelect(sqlCmd, new List<ISqlCmdParam>(), mapFunc);
        }

        /// <summary>
        /// Adds the SqlExecData parameters to the command exactly as given, without the DBNull
        /// conversion used elsewhere. It returns the affected-row count, or null when the
        /// connection could not be opened. Other failures go to ConexaoCorrompida and are rethrown.
        /// </summary>
        protected int? ExecutarUpdateInterno<TParam>(SqlExecData<TParam> sqlExec)
        {
            int? registros = null;
            bool fechar = false;
            try
            {
                var cmd = Connection.CreateCommand();
                cmd.CommandText = sqlExec.Command;
                foreach (var param in sqlExec.Parameters)
                {
                    cmd.Parameters.Add(param);
                }
                fechar = AbrirConexao();
                if (Connection.State != ConnectionState.Open)
                {
                    fechar = true;
                    throw new RuleValidationException("A conexão não está aberta.");
                }
                registros = cmd.ExecuteNonQuery();
            }
            catch (RuleValidationException e)
            {
                // Swallowed, so registros stays null; that null is how callers see that the
                // connection was not open.
                Logger?.WriteError(e.Message);
            }
            catch (Exception e)
            {
                ConexaoCorrompida.DescartarSeCorrompida(Connection, e);
                throw;
            }
            finally
            {
                if (fechar)
                    Connection.Close();
                if (Connection.State == ConnectionState.Open)
                    Logger?.WriteInfo("A conexão permaneceu aberta.");
            }
            return registros;
        }

        /// <summary>
        /// Follows the same flow as the generic overload, but creates provider parameters from the
        /// ISqlCmd names and values. A null or empty Parameters collection runs the command with no
        /// parameters.
        /// </summary>
        protected int? ExecutarUpdateInterno(ISqlCmd sqlCmd)
        {
            int? registros = null;
            bool fechar = false;
            try
            {
                IDbDataParameter dbparam;
                var cmd = Connection.CreateCommand();
                cmd.CommandText = sqlCmd.SqlText;
                if (sqlCmd.Parameters?.Any() == true)
                {
                    foreach (var param in sqlCmd.Parameters)
                    {
                        dbparam = cmd.CreateParameter();
                        dbparam.ParameterName = param.Name;
                        // As in the select path, a null value is sent as DBNull.
                        dbparam.Value = param.Value ?? DBNull.Value;
                        cmd.Parameters.Add(dbparam);
                    }
                }
                fechar = AbrirConexao();
                if (Connection.State != ConnectionState.Open)
                {
                    fechar = true;
                    throw new RuleValidationException("A conexão não está aberta.");
                }
                registros = cmd.ExecuteNonQuery();
            }
            catch (RuleValidationException e)
            {
                Logger?.WriteError(e.Message);
            }
            catch (Exception e)
            {
                ConexaoCorrompida.DescartarSeCorrompida(Connection, e);
                throw;
            }
            finally
            {
                if (fechar)
                    Connection.Close();
                if (Connection.State == ConnectionState.Open)
                    Logger?.WriteInfo("A conexão permaneceu aberta.");
            }
            return registros;
        }
    }
}
