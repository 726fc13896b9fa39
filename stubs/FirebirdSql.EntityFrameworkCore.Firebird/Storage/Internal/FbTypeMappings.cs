// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's type mappings whose SQL literals differ
// from EF Core's defaults: TRUE/FALSE booleans, 0/1 bool columns, TIMESTAMP/TIME literals.
using System.Data;
using Microsoft.EntityFrameworkCore.Storage;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;

public class FbBoolTypeMapping : BoolTypeMapping
{
    public FbBoolTypeMapping() : base("BOOLEAN", System.Data.DbType.Boolean) { }
    protected FbBoolTypeMapping(RelationalTypeMappingParameters parameters) : base(parameters) { }
    protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters) => new FbBoolTypeMapping(parameters);
    protected override string GenerateNonNullSqlLiteral(object value) => (bool)value ? "TRUE" : "FALSE";
}

// bool properties are SMALLINT 0/1 columns, as the schema keeps them (bool expressions stay BOOLEAN).
public class FbSmallIntBoolTypeMapping : BoolTypeMapping
{
    public FbSmallIntBoolTypeMapping() : base(new RelationalTypeMappingParameters(
        new CoreTypeMappingParameters(typeof(bool), new Microsoft.EntityFrameworkCore.Storage.ValueConversion.BoolToZeroOneConverter<short>()),
        "SMALLINT", dbType: System.Data.DbType.Int16)) { }
    protected FbSmallIntBoolTypeMapping(RelationalTypeMappingParameters parameters) : base(parameters) { }
    protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters) => new FbSmallIntBoolTypeMapping(parameters);
    protected override string GenerateNonNullSqlLiteral(object value) => Convert.ToBoolean(value) ? "1" : "0";
}

public class FbDateTimeTypeMapping : DateTimeTypeMapping
{
    public FbDateTimeTypeMapping(string storeType, DbType dbType) : base(storeType, dbType) { }
    protected FbDateTimeTypeMapping(RelationalTypeMappingParameters parameters) : base(parameters) { }
    protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters) => new FbDateTimeTypeMapping(parameters);
    protected override string SqlLiteralFormatString
        => StoreType == "DATE" ? "DATE '{0:yyyy-MM-dd}'" : "TIMESTAMP '{0:yyyy-MM-dd HH:mm:ss.ffff}'";
}

public class FbTimeSpanTypeMapping : TimeSpanTypeMapping
{
    public FbTimeSpanTypeMapping() : base("TIME", System.Data.DbType.Time) { }
    protected FbTimeSpanTypeMapping(RelationalTypeMappingParameters parameters) : base(parameters) { }
    protected override RelationalTypeMapping Clone(RelationalTypeMappingParameters parameters) => new FbTimeSpanTypeMapping(parameters);
    protected override string SqlLiteralFormatString => @"TIME '{0:hh\:mm\:ss\.ffff}'";
}
