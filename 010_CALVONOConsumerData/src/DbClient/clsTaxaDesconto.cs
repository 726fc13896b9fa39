/*
 * Subclasses TaxaDesconto, adding only a parameterless constructor that calls the base one.
 */
using CALVONO.Common;
using FirebirdSql.Data.FirebirdClient;
using Consumer;

namespace CALVONO.Consumer.Data.DbClient
{
    public class clsTaxaDesconto : TaxaDesconto
    {
        public clsTaxaDesconto() : base()
        {
        }
    }
}
