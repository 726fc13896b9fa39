/*
 * One-letter codes for stock movement direction, kept as strings so they compare directly with
 * stored values.
 */
namespace ComandaApp.Domain.Enums
{
    public static class MovementTypes
    {
        public const string Input = "E";               // Entrada
        public const string Output = "S";              // Saída
        public const string Return = "D";              // Retorno
    }
}
