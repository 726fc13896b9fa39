/*
 * Holds catalog entity type names as string constants. Because they are consts, they are compiled
 * into callers, so a changed value only takes effect there after a rebuild.
 */
namespace MeldaNia.Provider.Models.CatalogSync
{
    public static class CatalogEntityType
    {
        public const string Item = "Item";
        public const string Category = "Category";
        public const string Size = "Size";
        public const string SizeType = "SizeType";
        public const string ItemGroup = "ItemGroup";
        public const string ItemOptionGroup = "ItemOptionGroup";
    }
}
