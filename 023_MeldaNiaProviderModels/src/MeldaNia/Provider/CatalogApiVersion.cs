/*
 * Selects a catalog API version. Casting a member to int gives 1 or 2.
 */
namespace MeldaNia.Provider
{
    public enum CatalogApiVersion
    {
        V1 = 1,
        V2 = 2
    }
}
