/*
 * Left or right side selector, stored as 0 or 1.
 */
namespace CALVONO.Common
{
    public enum Lados
    {
        Esquerdo = 0,
        Direito = 1
    }
}
