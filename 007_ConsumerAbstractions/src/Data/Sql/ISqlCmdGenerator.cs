/*
 * Builds an ISqlCmd from a TParam, and maps an IDataReader to a TEntity.
 */
using System.Data;

namespace Consumer.Abstractions.Data.Sql
{
    public interface ISqlCmdGenerator<TParam, TEntity>
    {
        ISqlCmd CreateCommand(TParam param);
        TEntity Map(IDataReader reader);
    }
}
