/*
 * Name and value of a single SQL command parameter.
 */
namespace Consumer.Abstractions.Data.Sql
{
    public interface ISqlCmdParam
    {
        string Name { get; set; }
        object Value { get; set; }
    }
}
