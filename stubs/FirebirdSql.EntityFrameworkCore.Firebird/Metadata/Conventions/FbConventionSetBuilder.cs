// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's convention set builder: EF Core's
// relational conventions (tables, columns, keys) with Firebird's 31-character names.
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Metadata.Conventions;

public class FbConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, RelationalConventionSetBuilderDependencies relationalDependencies)
    : RelationalConventionSetBuilder(dependencies, relationalDependencies)
{
    // Firebird 3 identifiers (constraint and index names included) hold at most 31 characters.
    public override ConventionSet CreateConventionSet()
    {
        var conventionSet = base.CreateConventionSet();
        conventionSet.Replace(new RelationalMaxIdentifierLengthConvention(31, Dependencies, RelationalDependencies));
        return conventionSet;
    }
}
