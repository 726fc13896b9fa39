// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's type mapping source: CLR types to
// Firebird 3 column types (char goes through EF Core's char-to-string converter to CHAR(1); bool
// properties are SMALLINT 0/1 columns).
using System.Data;
using Microsoft.EntityFrameworkCore.Storage;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;

public class FbTypeMappingSource(TypeMappingSourceDependencies dependencies, RelationalTypeMappingSourceDependencies relationalDependencies)
    : RelationalTypeMappingSource(dependencies, relationalDependencies)
{
    private const int DefaultVarcharSize = 8191;

    private static readonly FbBoolTypeMapping Bool = new();
    /// <summary>
    /// Bool properties without a value converter get this SMALLINT 0/1 mapping in this stub, unlike
    /// the real Firebird provider, which maps bool to BOOLEAN.
    /// </summary>
    private static readonly FbSmallIntBoolTypeMapping SmallIntBool = new();
    private static readonly ShortTypeMapping SmallInt = new("SMALLINT", DbType.Int16);
    private static readonly IntTypeMapping Integer = new("INTEGER", DbType.Int32);
    private static readonly LongTypeMapping BigInt = new("BIGINT", DbType.Int64);
    private static readonly ByteTypeMapping Byte = new("SMALLINT", DbType.Byte);
    private static readonly FloatTypeMapping Float = new("FLOAT", DbType.Single);
    private static readonly DoubleTypeMapping Double = new("DOUBLE PRECISION", DbType.Double);
    private static readonly DecimalTypeMapping Decimal = new("DECIMAL(18,4)", DbType.Decimal, 18, 4);
    private static readonly FbDateTimeTypeMapping Timestamp = new("TIMESTAMP", DbType.DateTime);
    private static readonly FbDateTimeTypeMapping Date = new("DATE", DbType.Date);
    private static readonly FbTimeSpanTypeMapping Time = new();
    private static readonly ByteArrayTypeMapping Blob = new("BLOB SUB_TYPE BINARY", DbType.Binary);
    private static readonly StringTypeMapping Text = new("BLOB SUB_TYPE TEXT", DbType.String, true, null);

    /// <summary>
    /// Guid has no entry here, so a Guid property finds no mapping in this stub, whereas the real
    /// provider stores Guid as CHAR(16) CHARACTER SET OCTETS.
    /// </summary>
    private static readonly Dictionary<Type, RelationalTypeMapping> ClrMappings = new()
    {
        [typeof(bool)] = Bool, [typeof(short)] = SmallInt, [typeof(int)] = Integer, [typeof(long)] = BigInt,
        [typeof(byte)] = Byte, [typeof(float)] = Float, [typeof(double)] = Double, [typeof(decimal)] = Decimal,
        [typeof(DateTime)] = Timestamp, [typeof(TimeSpan)] = Time, [typeof(byte[])] = Blob,
    };

    private static readonly Dictionary<string, RelationalTypeMapping> StoreMappings = new(StringComparer.OrdinalIgnoreCase)
    {
        ["BOOLEAN"] = Bool, ["SMALLINT"] = SmallInt, ["INTEGER"] = Integer, ["INT"] = Integer, ["BIGINT"] = BigInt,
        ["FLOAT"] = Float, ["DOUBLE PRECISION"] = Double, ["TIMESTAMP"] = Timestamp, ["DATE"] = Date, ["TIME"] = Time,
        ["BLOB SUB_TYPE BINARY"] = Blob, ["BLOB SUB_TYPE TEXT"] = Text, ["BLOB"] = Blob,
    };

    // A bool property is a SMALLINT 0/1 column (schema convention); bool expressions keep BOOLEAN.
    public override CoreTypeMapping? FindMapping(Microsoft.EntityFrameworkCore.Metadata.IProperty property)
        => (Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType) == typeof(bool)
           && property.GetValueConverter() == null
            ? SmallIntBool
            : base.FindMapping(property);

    protected override RelationalTypeMapping? FindMapping(in RelationalTypeMappingInfo mappingInfo)
    {
        var clrType = mappingInfo.ClrType;
        var storeTypeName = mappingInfo.StoreTypeName;
        var storeBase = mappingInfo.StoreTypeNameBase?.Trim().ToUpperInvariant();

        if (storeBase is "VARCHAR" or "CHAR" or "CHARACTER" or "VARCHAR2" && (clrType == null || clrType == typeof(string)))
            return StringMapping(storeBase != "VARCHAR", mappingInfo.Size, storeTypeName);
        if (storeBase is "DECIMAL" or "NUMERIC" && (clrType == null || clrType == typeof(decimal)))
            return DecimalMapping(storeBase, mappingInfo.Precision, mappingInfo.Scale);

        if (storeBase != null && StoreMappings.TryGetValue(storeBase, out var byStore)
            && (clrType == null || byStore.ClrType == clrType || (byStore == Text && clrType == typeof(string))))
            return byStore;

        if (clrType == null) return null;
        if (clrType == typeof(string))
            return StringMapping(mappingInfo.IsFixedLength == true, mappingInfo.Size ?? (mappingInfo.IsKeyOrIndex ? 255 : null), null);
        if (clrType == typeof(decimal) && (mappingInfo.Precision != null || mappingInfo.Scale != null))
            return DecimalMapping("DECIMAL", mappingInfo.Precision, mappingInfo.Scale);
        return ClrMappings.TryGetValue(clrType, out var mapping) ? mapping : null;
    }

    private static RelationalTypeMapping StringMapping(bool fixedLength, int? size, string? storeTypeName)
    {
        var length = size ?? (fixedLength ? 1 : DefaultVarcharSize);
        var storeType = storeTypeName ?? (fixedLength ? $"CHAR({length})" : $"VARCHAR({length})");
        return new StringTypeMapping(storeType, fixedLength ? DbType.StringFixedLength : DbType.String, true, length);
    }

    private static RelationalTypeMapping DecimalMapping(string storeBase, int? precision, int? scale)
    {
        var p = Math.Min(precision ?? 18, 18);
        var s = Math.Min(scale ?? 4, p);
        return new DecimalTypeMapping($"{storeBase}({p},{s})", DbType.Decimal, p, s);
    }
}
