// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's logging definitions (EF Core needs one per provider).
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Diagnostics.Internal;

public class FbLoggingDefinitions : RelationalLoggingDefinitions { }
