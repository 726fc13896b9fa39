/*
 * Expands a {root} placeholder in an FbCommand's SQL into numbered parameters, one per value, so a
 * list of any length, such as an IN clause, is bound as parameters rather than spliced in as text.
 */
using FirebirdSql.Data.FirebirdClient;
using System.Collections.Generic;
using System.Linq;

namespace CALVONO.Consumer.Data
{
    public static class FbCommandExt
    {
        /// <summary>
        /// Utilitário que prepara uma lista de parâmetros e substitui os placeholders marcados com {paramNameRoot}
        /// pela lista de parâmetros gerados.
        /// </summary>
        public static FbParameter[] AddArrayParameters<T>(this FbCommand cmd, IEnumerable<T> values, string paramNameRoot, int start = 1, string separator = ", ")
        {
            List<FbParameter> parameters = new List<FbParameter>();
            List<string> parameterNames = new List<string>();

            int paramNameIndex = start;

            foreach (var value in values)
            {
                var paramName = string.Format("@{0}{1}", paramNameRoot, paramNameIndex++);
                parameterNames.Add(paramName);
                parameters.Add(cmd.Parameters.AddWithValue(paramName, value));
            }

            // Every occurrence of {root} is replaced. With values 7 and 9, root "ids" and start 1,
            // "IN ({ids})" becomes "IN (@ids1, @ids2)". With no values it becomes "IN ()".
            cmd.CommandText = cmd.CommandText.Replace("{" + paramNameRoot + "}", string.Join(separator, parameterNames));

            return parameters.ToArray();
        }

    }
}
