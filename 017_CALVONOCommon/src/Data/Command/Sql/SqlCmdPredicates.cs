using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Consumer.Abstractions.Data.Filters;
using Consumer.Abstractions.Data.Sql;

namespace CALVONO.Common.Data.Command.Sql
{
    /// <summary>
    /// One condition of a WHERE clause: its SQL text and the parameters the text names. Values
    /// always travel as parameters; only identifiers (aliases, columns) are written into the text,
    /// and those are checked to be plain identifiers first.
    /// </summary>
    public abstract class SqlCmdPredicate : ISqlCmdPredicate
    {
        private static readonly Regex identificador = new Regex("^[A-Za-z_][A-Za-z0-9_$]*$", RegexOptions.Compiled);

        public List<ISqlCmdParam> Parameters { get; set; } = new List<ISqlCmdParam>();

        public abstract string SqlText { get; }

        /// <summary>Parameters the text really names.</summary>
        public virtual IEnumerable<ISqlCmdParam> ParametrosUsados => Parameters;

        /// <summary>Throws when the name is not a plain SQL identifier (so it can go into the text).</summary>
        public static string ValidarIdentificador(string nome)
        {
            if (string.IsNullOrEmpty(nome) || !identificador.IsMatch(nome))
                throw new ArgumentException($"'{nome}' não é um identificador SQL válido.", nameof(nome));
            return nome;
        }
    }

    /// <summary>Condition given as ready SQL text (with its parameters), e.g. "lower(x.NOME) like @Nome".</summary>
    public class TextSqlCmdPredicate : SqlCmdPredicate
    {
        private readonly string texto;

        public TextSqlCmdPredicate(string texto, params ISqlCmdParam[] parameters)
        {
            this.texto = texto;
            if (parameters != null)
                Parameters.AddRange(parameters.Where(p => p != null));
        }

        public override string SqlText => texto;
    }

    /// <summary>
    /// Condition on one column: "alias.COLUNA &lt;operador&gt; @Param". In takes one parameter per
    /// value; IsNull/IsNotNull take none; Equals/NotEqualTo with a null value become
    /// is null/is not null; Contains uses Firebird's case-insensitive CONTAINING.
    /// </summary>
    public class ColumnSqlCmdPredicate : SqlCmdPredicate
    {
        public ColumnSqlCmdPredicate(string alias, string column, FilterOperators filterOperator, params ISqlCmdParam[] parameters)
        {
            Alias = string.IsNullOrEmpty(alias) ? null : ValidarIdentificador(alias);
            Column = ValidarIdentificador(column);
            Operator = filterOperator;
            if (parameters != null)
                Parameters.AddRange(parameters.Where(p => p != null));
        }

        public string Alias { get; }

        public string Column { get; }

        public FilterOperators Operator { get; }

        public override string SqlText
        {
            get
            {
                string coluna = Alias == null ? Column : Alias + "." + Column;

                switch (Operator)
                {
                    case FilterOperators.IsNull:
                        return coluna + " is null";
                    case FilterOperators.IsNotNull:
                        return coluna + " is not null";
                    case FilterOperators.In:
                        // No value matches no row.
                        if (Parameters.Count == 0)
                            return "1 = 0";
                        return coluna + " in (" + string.Join(", ", Parameters.Select(p => p.Name)) + ")";
                }

                var param = Parameters.FirstOrDefault()
                    ?? throw new InvalidOperationException($"O filtro {Operator} em {coluna} precisa de um parâmetro.");
                bool nulo = param.Value == null || param.Value is DBNull;

                switch (Operator)
                {
                    case FilterOperators.Equals:
                        return nulo ? coluna + " is null" : coluna + " = " + param.Name;
                    case FilterOperators.NotEqualTo:
                        return nulo ? coluna + " is not null" : coluna + " <> " + param.Name;
                    case FilterOperators.Contains:
                        return coluna + " containing " + param.Name;
                    case FilterOperators.LessThan:
                        return coluna + " < " + param.Name;
                    case FilterOperators.LessThanOrEqualTo:
                        return coluna + " <= " + param.Name;
                    case FilterOperators.GreaterThan:
                        return coluna + " > " + param.Name;
                    case FilterOperators.GreaterThanOrEqualTo:
                        return coluna + " >= " + param.Name;
                    default:
                        throw new NotSupportedException($"Operador de filtro não suportado: {Operator}.");
                }
            }
        }

        /// <summary>None for null checks.</summary>
        public override IEnumerable<ISqlCmdParam> ParametrosUsados
        {
            get
            {
                if (Operator == FilterOperators.IsNull || Operator == FilterOperators.IsNotNull)
                    return Enumerable.Empty<ISqlCmdParam>();
                if ((Operator == FilterOperators.Equals || Operator == FilterOperators.NotEqualTo) &&
                    Parameters.Count > 0 && (Parameters[0].Value == null || Parameters[0].Value is DBNull))
                    return Enumerable.Empty<ISqlCmdParam>();
                return Parameters;
            }
        }
    }
}
