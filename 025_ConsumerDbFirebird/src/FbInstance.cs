/*
 * Pairs the build type with the Firebird instance type chosen for it.
 */
using Consumer.Common;

namespace Consumer.Db.Firebird
{
    public class FbInstance
    {
        public TipoBuildEnum TipoBuild { get; set; }

        public InstanciasFirebird InstanciaFirebird { get; set; }
    }
}
