// Stands in for the provider manifest of the EntityFramework.Firebird package (no registry serves it):
// the Firebird 3 store types and their mapping to and from the EDM primitive types.
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Text;
using System.Xml;

namespace EntityFramework.Firebird
{
    public class FbProviderManifest : DbXmlEnabledProviderManifest
    {
        internal const char LikeEscapeChar = '~';

        public FbProviderManifest() : base(ReadManifest())
        {
        }

        private static XmlReader ReadManifest()
        {
            var stream = typeof(FbProviderManifest).Assembly.GetManifestResourceStream("EntityFramework.Firebird.ProviderManifest.xml");
            return XmlReader.Create(stream);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var name = storeType.EdmType.Name.ToLowerInvariant();
            if (!StoreTypeNameToEdmPrimitiveType.TryGetValue(name, out var edm))
                throw new ArgumentException("Tipo do Firebird sem mapeamento: " + name);
            switch (name)
            {
                case "char":
                case "varchar":
                    var max = Facet<int?>(storeType, "MaxLength");
                    return max.HasValue
                        ? TypeUsage.CreateStringTypeUsage(edm, true, name == "char", max.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, name == "char");
                case "blob sub_type text":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "blob":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "numeric":
                case "decimal":
                    return TypeUsage.CreateDecimalTypeUsage(edm, Facet<byte?>(storeType, "Precision") ?? 18, Facet<byte?>(storeType, "Scale") ?? 0);
                case "date":
                case "timestamp":
                    return TypeUsage.CreateDateTimeTypeUsage(edm, null);
                case "time":
                    return TypeUsage.CreateTimeTypeUsage(edm, null);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var prim = edmType.EdmType as PrimitiveType
                ?? throw new ArgumentException("Tipo EDM não primitivo: " + edmType.EdmType.Name);
            TypeUsage Store(string n) => TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[n]);
            switch (prim.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return Store("boolean");
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return Store("smallint");
                case PrimitiveTypeKind.Int32: return Store("int");
                case PrimitiveTypeKind.Int64: return Store("bigint");
                case PrimitiveTypeKind.Single: return Store("float");
                case PrimitiveTypeKind.Double: return Store("double precision");
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["numeric"],
                        Math.Min(Facet<byte?>(edmType, "Precision") ?? 18, (byte)18), Facet<byte?>(edmType, "Scale") ?? 4);
                case PrimitiveTypeKind.String:
                    var fixedLength = Facet<bool?>(edmType, "FixedLength") ?? false;
                    var maxLength = Facet<int?>(edmType, "MaxLength");
                    if (maxLength.HasValue && maxLength.Value <= (fixedLength ? 32767 : 32765))
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType[fixedLength ? "char" : "varchar"], true, fixedLength, maxLength.Value);
                    return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["blob sub_type text"], true, false);
                case PrimitiveTypeKind.Binary: return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["blob"], false);
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["timestamp"], null);
                case PrimitiveTypeKind.Time: return TypeUsage.CreateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["time"], null);
                case PrimitiveTypeKind.Guid: return Store("char(16) character set octets");
                default:
                    throw new NotSupportedException("O Firebird 3 não tem tipo para " + prim.PrimitiveTypeKind);
            }
        }

        /// <summary>The store schema definitions serve only the EF designer's reverse engineering, which is not supported.</summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            // The EntityFramework.Firebird package returns its embedded store schema definition
            // and mapping for those two information types here; this stub throws for every
            // informationType.
            throw new ProviderIncompatibleException("EntityFramework.Firebird não fornece " + informationType);
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = LikeEscapeChar;
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            var sb = new StringBuilder(argument.Length);
            foreach (var c in argument)
            {
                if (c == '%' || c == '_' || c == LikeEscapeChar) sb.Append(LikeEscapeChar);
                sb.Append(c);
            }
            return sb.ToString();
        }

        public override bool SupportsInExpression() => true;

        internal static T Facet<T>(TypeUsage type, string name)
        {
            if (type.Facets.TryGetValue(name, false, out var facet) && facet.Value != null && !facet.IsUnbounded)
                return (T)facet.Value;
            return default;
        }
    }
}
