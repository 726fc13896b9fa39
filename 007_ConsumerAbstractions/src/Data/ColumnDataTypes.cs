/*
 * Column type tags in which SmallInt, Int, Integer and String are aliases that share the values of
 * Int16, Int32 and Text.
 */
namespace Consumer.Abstractions.Data
{
    public enum ColumnDataTypes
    {
        Int16,
        Int32,
        Int64,
        Decimal,
        DateTime,
        Text,
        Char,
        SmallInt = Int16,
        Int = Int32,
        Integer = Int32,
        String = Text
    }
}
