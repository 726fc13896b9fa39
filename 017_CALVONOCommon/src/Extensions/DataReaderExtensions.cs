/*
 * Reads single columns from an IDataReader row, by name or by ordinal, mapping database nulls to
 * null or a caller default and converting other values with System.Convert. Each typed getter
 * comes in a name form and an ordinal form that behave alike, and the reader must already sit on a
 * row. One boolean variant maps two caller-chosen marker values to true and false.
 */
using System;
using System.Data;

namespace CALVONO.Common.Extensions
{
    public static class DataReaderExtensions
    {
        public static string GetStringOrNull(this IDataReader reader, string name)
        {
            // Only DBNull counts as missing; any other value is returned through ToString, so
            // numeric or date columns come back as text in the current culture.
            object val = reader[name];
            if (val != DBNull.Value)
            {
                return val.ToString();
            }

            return null;
        }

        public static string GetStringOrNull(this IDataReader reader, int ordinal)
        {
            // Same rule as the name overload, with the column addressed by zero-based ordinal
            // through GetValue.
            object val = reader.GetValue(ordinal);
            if (val != DBNull.Value)
            {
                return val.ToString();
            }

            return null;
        }

        public static int GetInt32OrDefault(this IDataReader reader, string name, int defaultValue = 0)
        {
            object val = reader[name];
            if (val != DBNull.Value)
            {
                // Convert.ToInt32 rounds fractional numbers to the nearest integer (ties to even)
                // and parses text; out-of-range values or unconvertible text throw instead of
                // falling back to defaultValue.
                return Convert.ToInt32(val);
            }

            // The default is used only for DBNull, e.g. GetInt32OrDefault("Qtd", -1) gives -1 for
            // a NULL column.
            return defaultValue;
        }

        public static int GetInt32OrDefault(this IDataReader reader, int ordinal, int defaultValue = 0)
        {
            object val = reader.GetValue(ordinal);
            if (val != DBNull.Value)
            {
                return Convert.ToInt32(val);
            }

            return defaultValue;
        }

        public static int? GetInt32OrNull(this IDataReader reader, string name)
        {
            object val = reader[name];
            if (val != DBNull.Value)
            {
                // Unlike GetInt32OrDefault, a database null stays distinguishable from zero.
                return Convert.ToInt32(val);
            }

            return null;
        }

        public static int? GetInt32OrNull(this IDataReader reader, int ordinal)
        {
            object val = reader.GetValue(ordinal);
            if (val != DBNull.Value)
            {
                return Convert.ToInt32(val);
            }

            return null;
        }

        public static decimal? GetDecimalOrNull(this IDataReader reader, string name)
        {
            object val = reader[name];
            if (val != DBNull.Value)
            {
                // Conversion errors reach the caller; only DBNull yields null.
                return Convert.ToDecimal(val);
            }

            return null;
        }

        public static decimal? GetDecimalOrNull(this IDataReader reader, int ordinal)
        {
            object val = reader.GetValue(ordinal);
            if (val != DBNull.Value)
            {
                return Convert.ToDecimal(val);
            }

            return null;
        }

        public static DateTime? GetDateTimeOrNull(this IDataReader reader, string name)
        {
            object val = reader[name];
            if (val != DBNull.Value)
            {
                // Strings are parsed in the current culture; numeric values cannot convert and
                // throw InvalidCastException.
                return Convert.ToDateTime(val);
            }

            return null;
        }

        public static DateTime? GetDateTimeOrNull(this IDataReader reader, int ordinal)
        {
            object val = reader.GetValue(ordinal);
            if (val != DBNull.Value)
            {
                return Convert.ToDateTime(val);
            }

            return null;
        }

        public static bool? GetBooleanOrNull(this IDataReader reader, string name)
        {
            object val = reader[name];
            if (val != DBNull.Value)
            {
                // Numbers map non-zero to true; strings must read "True" or "False" ignoring case,
                // otherwise a FormatException escapes.
                return Convert.ToBoolean(val);
            }

            return null;
        }

        public static bool? GetBooleanOrNull(this IDataReader reader, int ordinal)
        {
            object val = reader.GetValue(ordinal);
            if (val != DBNull.Value)
            {
                return Convert.ToBoolean(val);
            }

            return null;
        }

        /// <summary>
        /// Maps marker values to booleans, e.g. valTrue "S" and valFalse "N"; any other value, and
        /// DBNull, gives null.
        /// </summary>
        public static bool? GetBooleanOrNull(this IDataReader reader, string name, object valTrue, object valFalse)
        {
            object val = reader[name];
            bool? retVal = null;
            if (val != DBNull.Value)
            {
                // Equals compares with the column's runtime type, so an int 1 does not match a
                // long 1 or the string "1"; if both markers are equal, true wins.
                if (val.Equals(valTrue))
                {
                    retVal = true;
                }
                else if (val.Equals(valFalse))
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        public static bool? GetBooleanOrNull(this IDataReader reader, int ordinal, object valTrue, object valFalse)
        {
            object val = reader.GetValue(ordinal);
            bool? retVal = null;
            if (val != DBNull.Value)
            {
                // Same marker matching as the name overload.
                if (val.Equals(valTrue))
                {
                    retVal = true;
                }
                else if (val.Equals(valFalse))
                {
                    retVal = false;
                }
            }

            return retVal;
        }
    }
}
