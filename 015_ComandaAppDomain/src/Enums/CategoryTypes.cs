/*
 * Single-letter category codes kept as string constants, so they are compared against stored text
 * rather than enum values.
 */
namespace ComandaApp.Domain.Enums
{
    public static class CategoryTypes
    {
        public const string Products = "P";            // Produtos
        public const string Complements = "C";         // Complementos
        public const string Inputs = "I";              // Insumos
        public const string Services = "S";            // Serviços
    }
}
