/*
 * Classifies column data types so filter code knows which ones take int values.
 */
using Consumer.Abstractions.Data;

namespace Consumer.Common.Filters
{
    public static class FilterHelper
    {
        public static bool VerifyIntegerType(ColumnDataTypes type)
        {
            bool retorna = false;

            // Char is grouped with Integer and SmallInt, so FilterItemFactory converts values for
            // such columns to int.
            if ((type == ColumnDataTypes.Char) ||
               (type == ColumnDataTypes.Integer) ||
               (type == ColumnDataTypes.SmallInt))
            {
                retorna = true;
            }

            return retorna;
        }
    }
}
