/*
 * Names the Firebird versions 2.5 and 4.0, and builds 2.5.9 and 4.0.2. Each property read creates
 * a new Version object, so compare values rather than references.
 */
using System;

namespace Consumer.Db.Firebird
{
    public static class FbVersions
    {
        public static Version V25 => new Version(2, 5);
        public static Version V40 => new Version(4, 0);
    }

    public static class FbBuildVersions
    {
        public static Version V259 => new Version(2, 5, 9);
        public static Version V402 => new Version(4, 0, 2);
    }
}
